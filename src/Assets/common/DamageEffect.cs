/*
 * Shows a half-transparent UI flash for aliveTime seconds each time start() is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageEffect : MonoBehaviour {

    public float aliveTime;

    float count;
    CanvasRenderer ren;

    // Use this for initialization
    void Start () {
        // Starting above aliveTime keeps Update idle, so the overlay stays hidden until start() is
        // called.
        count = aliveTime + 1;
        ren = GetComponent<CanvasRenderer>();
        ren.SetAlpha(0.0f);

    }
	
	// Update is called once per frame
	void Update () {
		if(count < aliveTime)
        {
            count += Time.deltaTime;
            if(count >= aliveTime)
            {
                ren.SetAlpha(0.0f);
            }
        }
	}

    /// <summary>
    /// This relies on ren, which is assigned in Start. Calling it again during a flash restarts the
    /// full duration.
    /// </summary>
    public void start()
    {
        ren.SetAlpha(0.5f);
        count = 0;
    }
}
