using UnityEngine;

public class SpriteHolder : MonoBehaviour {

	public int actorStates;
	public int stateLengths;
	/// <summary>
	/// Length must be at least 8 * actorStates * stateLengths, ordered by direction, then state,
	/// then frame.
	/// </summary>
	public Sprite[] allSprites;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
