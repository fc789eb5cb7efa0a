using UnityEngine;

public class HPLPowerUpMgr : MonoBehaviour {

    /// <summary>
    /// Counted in Update calls, because Update steps the counter by 1 each frame.
    /// </summary>
    public int aliveTime;       // 追加の生存時間数

    // 追加の生存期間カウンター
    HPLCounter aliveCounter = new HPLCounter();

    // パワーアップ状態かどうか
    public bool enable;


	// Use this for initialization
	void Start () {
        enable = false;
        // Copied once in Start, so changing aliveTime after Start does not reach the counter.
        aliveCounter.aliveTime = aliveTime;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // パワーアップ状態の時に生存期間を経過したら戻す
        if ( enable && aliveCounter.step(1f) )
        {
            enable = false;
        }
    }

    public void start()
    {
        // 追加の生存期間を開始
        enable = true;
        // The counter is reset on every call, so a second pickup restarts the full duration.
        aliveCounter.reset();
    }
}
