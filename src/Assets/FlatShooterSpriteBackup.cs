/*
 * Older variant of the eight-direction billboard sprite. Start copies every SpriteHolder entry
 * into the sheet without checking for nulls and starts an always-looping frame coroutine. Update
 * picks the direction from the yaw difference between spriteEye and actor and assigns the matching
 * sprite. Reference checks and an angle log run inside every Update rather than once in Start.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(SpriteHolder))]
public class FlatShooterSpriteBackup : MonoBehaviour {
	public GameObject actor;
	public GameObject holder;
	public GameObject spriteEye;
	private float difference;
	public bool allAround;
	private int direction;
	private SpriteRenderer sprite;
	/// <summary>
	/// Set to true in Start, and nothing shown here changes it, so drawing is never skipped.
	/// </summary>
	private bool visibility;
	public Sprite[,,] spriteSheet;
	private int actorStates;
	private int stateLengths;
	private int currentFrame;
	SpriteHolder allSprites;

	public int state;
	public bool looped;
	public float frameRate;

	// Use this for initialization
	void Start () {
        frameRate = 4f;
		state = 0;
		allSprites = gameObject.GetComponent<SpriteHolder>();
		actorStates = allSprites.actorStates;
		stateLengths = allSprites.stateLengths;
		// Cells use the same layout as the flat array: direction first, then state, then frame.
		// For example, with 2 states of 4 frames, direction 1, state 0, frame 3 reads entry 11.
		spriteSheet = new Sprite[8, actorStates, stateLengths];
		for(int i = 0; i < 8; i++){
			for(int j = 0; j < actorStates; j++){
				for(int k = 0; k < stateLengths; k++){
					spriteSheet[i, j, k] =
						allSprites.allSprites[i*actorStates*stateLengths +
						j*stateLengths + k];
				}
			}
		}
		StartCoroutine(Animate());
		visibility = true;	
		
		if(gameObject.GetComponent<SpriteRenderer>() != null){
			sprite = gameObject.GetComponent<SpriteRenderer>();
		}else{
			Debug.Log("The FlatShooterSprite script from the 2.5D shooter asset pack is missing a SpriteRenderer.");
		}

		direction = 0;
	}
	
	/// <summary>
	/// The frame index always wraps to 0, so this variant has no end-of-loop or finished flags.
	/// </summary>
	IEnumerator Animate(){

		while(true){
            if(frameRate != 0f){
            ++currentFrame;
            }
			if(currentFrame >= stateLengths){
				currentFrame = 0;
			}
			yield return new WaitForSeconds(1/frameRate);
		}
	}
	
	void Update(){		
		// Drawing is gated only by this flag. When allAround is set, direction stays 0.
		if(!visibility){return;}
		if(!allAround){
			if(holder == null || actor == null || spriteEye == null){
				Debug.Log(
					"Viewer, actor, spriteEye, or holder is not set in FlatShooterSprite.");
				return;
			}
			
			// The sector mapping matches FlatShooterSprite: a difference of 100° selects direction
			// 6 and -100° selects direction 2.
			difference = spriteEye.transform.eulerAngles.y -
				actor.transform.eulerAngles.y;

            // This logs the angles and the direction from the previous frame, because it runs
            // before direction is recomputed.
            Debug.Log("Actor:" +
                (int)actor.transform.eulerAngles.y + ".  SpriteEye" +
                (int)spriteEye.transform.eulerAngles.y + ".  Difference:" +
                (int)difference + ".  Direction:" + direction + ".");

            if(difference < 22.5f || difference > 337.5f){
				direction = 0;
			}
			if(difference > 22.5f && difference < 67.5f){
				direction = 7;
			}
			if(difference > 67.5f && difference < 112.5f){
				direction = 6;
			}
			if(difference > 112.5f && difference < 157.5f){
				direction = 5;
			}
			if(difference > 157.5f && difference < 202.5f){
				direction = 4;
			}
			if(difference > 202.5f && difference < 247.5f){
				direction = 3;
			}
			if(difference > 247.5f && difference < 292.5f){
				direction = 2;
			}
			if(difference > 292.5f && difference < 337.5f){
				direction = 1;
			}
            if ((difference > -22.5f && difference < 0) || difference < -337.5f)
            {
				direction = 0;
			}
			if(difference < -22.5f && difference > -67.5f){
				direction = 1;
			}
			if(difference < -67.5f && difference > -112.5f){
				direction = 2;
			}
			if(difference < -112.5f && difference > -157.5f){
				direction = 3;
			}
			if(difference < -157.5f && difference > -202.5f){
				direction = 4;
			}
			if(difference < -202.5f && difference > -247.5f){
				direction = 5;
			}
			if(difference < -247.5f && difference > -292.5f){
				direction = 6;
			}
			if(difference < -292.5f && difference > -337.5f){
				direction = 7;
			}
		}
		sprite.sprite = spriteSheet[direction, state, currentFrame];
	}
}
