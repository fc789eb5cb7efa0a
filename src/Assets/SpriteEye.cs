/*
 * Turns to face the viewer's position every frame, giving sprites a reference angle.
 */
using UnityEngine;

public class SpriteEye : MonoBehaviour {

	public GameObject viewer;

	// Use this for initialization
	void Start () {
	}
	
	void Update () {
		if(viewer == null){
			Debug.Log("Error:  SpriteEye is missing its viewer.");
			return;
		}
		gameObject.transform.LookAt(viewer.transform.position);
	}
}
