using UnityEngine;

public class SystemData : MonoBehaviour
{
    // シングルトンで作成
    public static SystemData systemData = null;

    // スコア再現用
    protected int m_nScore;

	// Use this for initialization
	void Start ()
    {
        ////----------------------------------------------
        // シングルトンの処理
        ////----------------------------------------------
        // システムデータを登録してなかったら
        //  大丈夫そうならnull の比較をしないこと　
        //  （COMみたいになってしまうから）
        if ( !systemData ) { 
            
            // 自分自身をシステムデータに登録
            systemData = this;
        }
        else  /// 二個目以降に呼び出されたら
        {
            // 重複したSystemデータを削除
            if ( systemData != this) Destroy( gameObject );
        }

        // システムデータを破棄しないようにする
        DontDestroyOnLoad( gameObject );
        // Start runs on every copy. The first copy becomes the shared instance and survives scene
        // loads, and later copies destroy their own object. Unity's bool conversion also treats a
        // destroyed instance as absent.
        m_nScore = 0;
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void resetForNewGame()
    {
        m_nScore = 0;
    }
}
