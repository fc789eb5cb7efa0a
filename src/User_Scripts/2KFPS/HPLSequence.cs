using UnityEngine;

/// <summary>
/// Data-only component with the current state, the length per direction and the image info list.
/// </summary>
public class HPLSequence : MonoBehaviour {

    public int m_nState;    // 現在のシーケンス

    public int m_nLengthPerDirection;   // 方向当たりの長さ

    // 画像インフォ構造体
    public HPLImageInfo[] m_Infos;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
