using UnityEngine;

public class EffectSp : MonoBehaviour {

    FlatShooterSprite sprite;

	// Use this for initialization
	void Start () {
        sprite = GetComponentInChildren<FlatShooterSprite>();
    }
	
	// Update is called once per frame
	void Update () {
            
        // The sprite sets this flag when its animation wraps, so the effect lives for one full
        // cycle.
        if (sprite.m_bIsEndLoop)
        {
            Destroy(gameObject);
        }
	}
}
