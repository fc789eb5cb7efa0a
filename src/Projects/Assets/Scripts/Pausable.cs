/*
 * Escape toggles pause: pausing sets Time.timeScale to 0, shows the /Canvas/Pause group and frees
 * the cursor, while resuming reverses each step and locks the cursor. stopTime records the state
 * and Inf reads it.
 */
using UnityEngine;

public class Pausable : MonoBehaviour {
    public bool stopTime;
	// Use this for initialization
	void Start () {
        stopTime = false;
        Time.timeScale = 1.0f;
    }
	
	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GameStop();
        }
    }
    void GameStop()
    {
        CanvasGroup obj = GameObject.Find("/Canvas/Pause").GetComponent<CanvasGroup>();
        if (!stopTime)
        {
            Time.timeScale = 0.0f;
            if (obj)
            {
                obj.interactable = true;
                obj.alpha = 1;
            }
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            Time.timeScale = 1.0f;
            if (obj)
            {
                obj.interactable = false;
                obj.alpha = 0;
            }
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
        // Flipped last, so the branch above acts on the state before this toggle.
        stopTime = !stopTime;
    }
}
