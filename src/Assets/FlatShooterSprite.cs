/*
 * Draws a billboarded actor in one of eight view directions. Start copies the SpriteHolder's flat
 * sprite array into a direction × state × frame sheet and starts the Animate coroutine. The
 * coroutine advances currentFrame on a timer and raises end-of-loop flags. Each Update picks the
 * direction from the yaw difference between spriteEye and actor, then shows the sheet cell for
 * direction, state and currentFrame. Other scripts steer it by setting state, looped and
 * frameRate, or by calling resetCurrentFrame.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(SpriteHolder))]
public class FlatShooterSprite : MonoBehaviour {
	public GameObject actor;
	public GameObject holder;
	public GameObject spriteEye;
	private float difference;
	public bool allAround;
	private int direction;
	private SpriteRenderer sprite;
	public Sprite[,,] spriteSheet;
	private int actorStates;
	private int stateLengths;
	private int currentFrame;
    private SpriteHolder allSprites;

	public int state;
	public bool looped;
    public float frameRate;

    public bool m_bIsEndLoop;
    public bool m_bIsFinishAnimation;

    // Use this for initialization
    void Start () {
		// When allAround is false, all three references are needed to compute a direction. If any
		// is missing, Start returns before building the sheet or starting the animation.
		if(!allAround && (holder == null || actor == null || spriteEye == null)){
			Debug.Log(
				"Viewer, actor, spriteEye, or holder is not set in FlatShooterSprite.");
			return;
		}

        // These assignments override any values set in the inspector.
        frameRate = 4f;
		state = 0;
		looped = true;

        m_bIsEndLoop = false;
        m_bIsFinishAnimation = false;

        allSprites = gameObject.GetComponent<SpriteHolder>();
		actorStates = allSprites.actorStates;
		stateLengths = allSprites.stateLengths;
		spriteSheet = new Sprite[8, actorStates, stateLengths];
        allocateSprites();

		// A coroutine runs up to its first yield immediately, so currentFrame is already 1 when
		// the first Update draws.
		StartCoroutine(Animate());
		
		if(gameObject.GetComponent<SpriteRenderer>() != null){
			sprite = gameObject.GetComponent<SpriteRenderer>();
		}else{
			Debug.Log("The FlatShooterSprite script is missing a SpriteRenderer.");
		}

		direction = 0;
	}
    public void allocateSprites()
    {
        // The sheet is filled only when both arrays hold at least eight entries, one per
        // direction.
        if (spriteSheet == null || spriteSheet.Length < 8 || allSprites == null || allSprites.allSprites == null || allSprites.allSprites.Length < 8)
        {
            return;
        }

        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < actorStates; j++)
            {
                for (int k = 0; k < stateLengths; k++)
                {
                    // The flat index lays frames out direction first, then state, then frame. With
                    // actorStates 2 and stateLengths 4, direction 1, state 1, frame 2 reads entry
                    // 1*8 + 1*4 + 2 = 14.
                    if (allSprites.allSprites[i * actorStates * stateLengths + j * stateLengths + k] != null)
                    {
                        spriteSheet[i, j, k] = allSprites.allSprites[i * actorStates * stateLengths + j * stateLengths + k];
                    }
                    else
                    {
                        Debug.Log("Error:  FlatShooterSprite failed to load the sprite at direction " + i + ", state " + j + ", frame " + k + ".");
                        // Filling stops at the first missing sprite, so every later cell stays
                        // null.
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restarts the current state's animation and clears both end flags, for example before playing
    /// a non-looping state.
    /// </summary>
    public void resetCurrentFrame()
    {
        currentFrame = 0;

        m_bIsEndLoop = false;
        m_bIsFinishAnimation = false;

    }

    IEnumerator Animate(){

		// Each tick lasts 1/frameRate seconds, which is 0.25 s at the default of 4. When frameRate
		// is 0, the frame is frozen and the loop only rechecks once a second.
		while(true){
            if (frameRate != 0)
            {
                ++currentFrame;
            }

            // m_bIsEndLoop is cleared on every tick, so it stays true for exactly one tick
            // interval after the frame wraps or reaches the end.
            m_bIsEndLoop = false;
			if(currentFrame >= stateLengths){
                m_bIsEndLoop = true;

                if (looped)
                {
                    currentFrame = 0;
                }
                else
                {
                    // A non-looping animation holds its last frame and sets m_bIsFinishAnimation,
                    // which stays set until resetCurrentFrame clears it.
                    currentFrame = stateLengths - 1;
                    m_bIsFinishAnimation = true;
                }
            }

            if (frameRate != 0)
            {
                yield return new WaitForSeconds(1f / frameRate);
            }
            else
            {
                yield return new WaitForSeconds(1.0f);
            }
		}
	}
	
	void Update(){		
		if(!allAround){
			// Euler y angles lie in 0–360, so the difference ranges from -360 to 360. Each 45°
			// sector centred on a multiple of 45° maps to one direction. Example: 100 gives
			// direction 6 and -100 gives direction 2, so a difference of d and one of d - 360 pick
			// the same direction.
			difference = spriteEye.transform.eulerAngles.y -
				actor.transform.eulerAngles.y;

            if (difference < 22.5f || difference > 337.5f){
				direction = 0;
			}
			if (difference > 22.5f && difference < 67.5f){
				direction = 7;
			}
			if (difference > 67.5f && difference < 112.5f){
				direction = 6;
			}
			if (difference > 112.5f && difference < 157.5f){
				direction = 5;
			}
			if (difference > 157.5f && difference < 202.5f){
				direction = 4;
			}
			if (difference > 202.5f && difference < 247.5f){
				direction = 3;
			}
			if (difference > 247.5f && difference < 292.5f){
				direction = 2;
			}
			if (difference > 292.5f && difference < 337.5f){
				direction = 1;
			}
            if (difference > -22.5f && difference < 0){
				direction = 0;
			}
            if(difference < -337.5f){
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

        // With allAround set, direction keeps its Start value of 0, so only the first direction's
        // sprites are shown.
        if(spriteSheet[direction, state, currentFrame] != null)
        {
            sprite.sprite = spriteSheet[direction, state, currentFrame];
        }
        else
        {
            Debug.Log("Error:  Tried to load a null sprite in direction "+direction+", state "+state+", frame "+currentFrame+".");
        }
	}
}
