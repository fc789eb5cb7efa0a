/*
 * Moves an enemy projectile: Start points its Rotator and SpriteEye at /Player and arms a lifetime
 * of aliveTime seconds, Update destroys it when that lifetime ends and otherwise moves it by
 * velocity, and touching any trigger not tagged Enemy or EnemyShot destroys it.
 */
using UnityEngine;

public class EnemyShot : MonoBehaviour
{
    HPLCounter counter = new HPLCounter();
    public int aliveTime;
    public Vector3 velocity;
    CharacterController con;

    public int damage;

    public enum ShotType
    {
        HAND_GUN,
        RED_ORB,
        MACHINE_GUN,
        BOSS_GUN,
    }
    public ShotType shotType;
    public float speed;
    // Use this for initialization
    void Start()
    {
        GameObject target = GameObject.Find("/Player");
        gameObject.GetComponentInChildren<Rotator>().viewer = target;
        gameObject.GetComponentInChildren<SpriteEye>().viewer = target;
        counter.aliveTime = aliveTime;
        counter.reset();
        con = GetComponent<CharacterController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (counter.step(1))
        {
            Destroy(gameObject);
            return;
        }
        // velocity is applied as a per-frame displacement, not scaled by deltaTime.
        con.Move(velocity);
    }

    void OnTriggerStay(Collider collisionInfo)
    {
        if (collisionInfo.gameObject.tag == "Enemy")
        {
            return;
        }
        if (collisionInfo.gameObject.tag == "EnemyShot")
        {
            return;
        }

        Destroy(gameObject);
    }
}
