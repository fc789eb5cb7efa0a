/*
 * Copies its viewer's rotation every physics step, keeping a billboard aligned with the viewer.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {

	public GameObject viewer;

	// Use this for initialization
	void Start () {
	}
	
	void FixedUpdate () {
		if(viewer == null){
			Debug.Log("Error:  Rotator script is missing its viewer.");
			return;
		}
		gameObject.transform.rotation = viewer.transform.rotation;
	}
}
