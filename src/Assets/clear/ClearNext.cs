/*
 * Button handler that loads the next scene by name, chosen by the inspector-set nextType.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ClearNext : MonoBehaviour {
    public enum NextType
    {
        GROUND,
        OFFICE,
        SCI,
        SAMPLE,
        INF_,
        FUN,
        LAST_BATTLE
    };

    public NextType nextType;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void click()
    {
        // Mapping: GROUND loads SecondScene, OFFICE loads ThirdScene, SCI loads LastBattle, SAMPLE
        // loads Sample, and LAST_BATTLE loads Last. INF_ and FUN share a case and both return to
        // Title.
        switch (nextType)
        {
            case NextType.GROUND:
                Debug.Log("Ground");
                SceneManager.LoadScene("SecondScene");
                break;
            case NextType.OFFICE:
                Debug.Log("Office");
                SceneManager.LoadScene("ThirdScene");
                break;
            case NextType.SCI:
                Debug.Log("Sci");
                SceneManager.LoadScene("LastBattle");
                break;
            case NextType.SAMPLE:
                Debug.Log("Sample");
                SceneManager.LoadScene("Sample");
                break;
            case NextType.LAST_BATTLE:
                Debug.Log("Sample");
                SceneManager.LoadScene("Last");
                break;
            case NextType.INF_:
            case NextType.FUN:
                Debug.Log("Sample");
                SceneManager.LoadScene("Title");
                break;
        }
    }
}
