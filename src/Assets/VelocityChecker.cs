/*
 * Switches four FlatShooterSprite components between state 0 and state 1 depending on whether the
 * CharacterController is moving.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class VelocityChecker : MonoBehaviour {
	public FlatShooterSprite[] sprites;
	private Vector3 standstill;
	private CharacterController controller;

	// Use this for initialization
	void Start () {
		standstill = Vector3.zero;
		controller = gameObject.GetComponent<CharacterController>();
	}
	
	// Update is called once per frame
	void Update () {
		// At least four entries are required. Extra entries beyond index 3 are ignored.
		if(sprites[0] == null || sprites[1] == null || sprites[2] == null
			 || sprites[3] == null){
			Debug.Log("VelocityChecker is missing one of its sprites.");
			return;
		}

		// Unity's Vector3 equality is approximate, so tiny residual velocities still count as
		// standing still.
		if(controller.velocity == standstill){
			sprites[0].state = 0;
			sprites[1].state = 0;
			sprites[2].state = 0;
			sprites[3].state = 0;
		}else{
			sprites[0].state = 1;
			sprites[1].state = 1;
			sprites[2].state = 1;
			sprites[3].state = 1;
		}
	}
}
