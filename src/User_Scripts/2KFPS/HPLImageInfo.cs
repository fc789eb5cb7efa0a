using UnityEngine;

/// <summary>
/// Holds a sprite ID and a wait value for other scripts to read. It has no per-frame logic.
/// </summary>
public class HPLImageInfo : MonoBehaviour {

    // スプライトのID
    public int m_nSpriteID;

    // Sprite情報が次の状態に行くための待機カウンター
    public float m_fWait;

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
