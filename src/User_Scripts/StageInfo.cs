/*
 * Holds the scene's stage type, which PlayerControl reads, and starts stage music at Start.
 */
using UnityEngine;

public class StageInfo : MonoBehaviour
{

    // ステージタイプ
    // その場その場で、テキストデータをロードして処理してるので、
    // タイプだけ指定してもらえればOK
    public enum StageType
    {
        STAGE_1,
        STAGE_2,
        STAGE_3,
        SAMPLE, // Sampleシーンでしか使わない。
        LAST_BATTLE,
        INF_,
        FUN
    }

    public StageType stageType;

    // 一時停止用
    public bool isStop;
	// Use this for initialization
	void Start ()
    {
        // Only LAST_BATTLE acts here: it loads a clip from Resources and plays it on the
        // AudioSource of the object named Player.
        switch( stageType )
        {
            case StageType.LAST_BATTLE:
                {
                    AudioSource playerSource;
                    playerSource = GameObject.Find("Player").GetComponent<AudioSource>();
                    playerSource.clip = Resources.Load<AudioClip>("Music/05.upside down");
                    playerSource.Play();
                }
                break;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
