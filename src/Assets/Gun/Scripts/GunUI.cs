using UnityEngine;

public class GunUI : MonoBehaviour {

    private Animator animator;
    public SoundManager soundManager;

	// Use this for initialization
	void Start () {
        animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
	}
    public void fire()
    {
        animator.SetTrigger("Shot");
    }
    public void playKutyu()
    {
        // Integer Random.Range excludes the max, so this plays sound 0, 1 or 2.
        soundManager.play(Random.Range(0, 3));
    }
}
