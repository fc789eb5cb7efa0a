using UnityEngine;
using UnityEngine.SceneManagement;

public class Quit : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	// Update is called once per frame
	void Update () {
	
	}
    // ゲーム終了
    public void quit()
    {
        Application.Quit();
    }
    // タイトルへ戻る
    public void title()
    {
        SceneManager.LoadScene("Title");
    }
    // もう一度プレイ
    public void retry()
    {
        // Reloads the active scene by name, so it starts again from its initial state.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
