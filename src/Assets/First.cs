/*
 * Component whose public methods each load one fixed scene by name, replacing the scenes currently
 * open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class First : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    public void OnClick()
    {
        // The name must match a scene in the build settings, or loading fails.
        SceneManager.LoadScene("test");
    }

    public void second()
    {
        SceneManager.LoadScene("Office1");
    }

    public void third()
    {
        SceneManager.LoadScene("sci");
    }

    public void toTitle()
    {
        SceneManager.LoadScene("Title");
    }
}
