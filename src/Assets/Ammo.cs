/*
 * Pickup item. On Start it finds the root object named Player and hands it to its child Rotator
 * and SpriteEye as their viewer. When a Player-tagged collider stays in its trigger, it plays a
 * sound, grants a reward chosen by itemType, flashes the player's pickup effect and destroys
 * itself.
 */
using UnityEngine;

public class Ammo : MonoBehaviour {
    public enum ItemType
    {
        AID,
        AMMO,
        BLUE_ORB,
        BLACK_ORB
    };

    public int ammount;
    public ItemType itemType;
    GameObject target;

    // Use this for initialization
    void Start () {
        target = GameObject.Find("/Player");
        GetComponentInChildren<Rotator>().viewer = target;
        GetComponentInChildren<SpriteEye>().viewer = target;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// The PlayerControl is searched in the collider's children, so it may sit below the tagged
    /// object. If none is found, the item stays in the scene and the check repeats on the next stay
    /// callback.
    /// </summary>
    void OnTriggerStay(Collider collisionInfo)
    {
        if(collisionInfo.gameObject.tag == "Player")
        {
            PlayerControl pCon = collisionInfo.gameObject.GetComponentInChildren<PlayerControl>();
            if(!pCon)
            {
                Debug.Log("pCon is null");
                return;
            }

            pCon.soundManager.play(21);
            // Example: BLUE_ORB with ammount 25 gives one blue orb plus 25 HP, and BLACK_ORB with
            // ammount 25 gives one black orb plus 25 ammo.
            switch (itemType)
            {
                case ItemType.AID:
                    pCon.addHP(ammount);
                    break;
                case ItemType.AMMO:
                    pCon.addAmmo(ammount);
                    break;
                case ItemType.BLUE_ORB:
                    pCon.addBlueOrb(1);
                    pCon.addHP(ammount);
                    break;
                case ItemType.BLACK_ORB:
                    pCon.addBlackOrb(1);
                    pCon.addAmmo(ammount);
                    break;
            }
            pCon.flashItemGetEffect();

            // Destroying right after the reward means a single stay callback grants the item once.
            Destroy(gameObject);
        }
    }
}
