using UnityEngine;

public class TitleScene : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // カーソルを表示（ロックしない）
        Cursor.visible = true;
        // The cursor is freed here because PlayerControl locks and hides it during stages.
        Cursor.lockState = CursorLockMode.None;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    // クリックされたら
    public void OnClick()
    {
        // A new game starts from "FirstTalk", the same scene a STAGE_1 death reloads.
        UnityEngine.SceneManagement.SceneManager.LoadScene("FirstTalk");
    }

    public void inf()
    {
        // The "Inf" and "Fun" modes go back to the title after a death.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Inf");
    }

    public void fun()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Fun");
    }

    // ゲーム終了
    public void quit()
    {
        Application.Quit();
    }
}
