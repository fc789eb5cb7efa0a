/*
 * Runs one enemy. Each frame Update syncs the sprite state from Animator layer 0, fires shots at
 * the end of attack loops or on a timer, and, outside FUN stages, steers toward the player using
 * layer 1 states before braking, adding gravity and moving the CharacterController. Animator
 * states and sprite.state are the shared state, and updateSprite translates one into the other.
 * damage, the trigger callbacks and checkRecognize feed back by setting Animator triggers and
 * bools, while HPLCounter instances pace attacks, shots, explosions and nupu sounds. Start must
 * run first, since it finds /Player and loads sprites from filePath.
 */
using UnityEngine;
using System.IO;

public class EnemyController : MonoBehaviour
{
    /// <summary>
    /// Selects per-type behaviour in movement, firing, sounds and damage reactions; ED skips the
    /// damage animation, knockback and frame reset.
    /// </summary>
    public enum EnemyType
    {
        KEI_1,
        KEI_2,
        SEI_1,
        SEI_2,
        BUNNY_1,
        BUNNY_2,
        ED,
    }
    /// <summary>
    /// Values are cast to int and compared with FlatShooterSprite.state, so reordering changes
    /// which sprite state each name means.
    /// </summary>
    enum StateType
    {
        STAND,
        DAMAGE,
        ATTACK,
        WALK,
        DEAD,
        NUPU,
    };
    public EnemyType enemyType;
    /// <summary>
    /// Full-path hashes of Base Layer (layer 0) states, compared in updateSprite against the
    /// current state's fullPathHash.
    /// </summary>
    private int STATE_DEAD = Animator.StringToHash("Base Layer.Dead");
    private int STATE_DAMAGE = Animator.StringToHash("Base Layer.Damage");
    private int STATE_DYING = Animator.StringToHash("Base Layer.Dying");
    private int STATE_ATTACK = Animator.StringToHash("Base Layer.Attack");
    private int STATE_WALK = Animator.StringToHash("Base Layer.Walk");
    private int STATE_STAND = Animator.StringToHash("Base Layer.Stand");
    private int STATE_NUPU = Animator.StringToHash("Base Layer.Nupu");
    /// <summary>
    /// Hashes of AttackMove (layer 1) states that Update reads to decide whether the enemy may
    /// attack or should hold position.
    /// </summary>
    private int ATTACK_MOVE_STATE_NOT_RECOG = Animator.StringToHash("AttackMove.NotRecog");
    private int ATTACK_MOVE_STATE_ATTACK = Animator.StringToHash("AttackMove.Attack");
    private int ATTACK_MOVE_STATE_HAIKAI = Animator.StringToHash("AttackMove.Haikai");
    private int ATTACK_MOVE_STATE_IN_POSITION = Animator.StringToHash("AttackMove.InPosition");
    private Animator animator;
    public int m_nHP;
    Vector3 velocity;
    Vector3 direction;
    public float speed;
    Vector3 destination;
    public bool recog;
    private bool arrived;
    FlatShooterSprite sprite;
    /// <summary>
    /// Paces attacks; Start marks it finished so the first attack needs no wait.
    /// </summary>
    HPLCounter attackCounter = new HPLCounter();
    public float attackInterval;
    public GameObject shotPrefab;
    public float turretRotationSmooth = 0.8f;
    public float angleInSight; // 視野角(degree)
    public float recogDistance; // この距離まで近づくと認識される
    CharacterController chrCtrl;
    GameObject target;
    public TextAsset filePath;
    public int attackDamage;
    SoundManager soundManager;
    public float shotInterval;
    /// <summary>
    /// Repeats shots every shotInterval seconds while BUNNY and ED types stay in the attack state.
    /// </summary>
    HPLCounter shotIntervalCounter = new HPLCounter();
    /// <summary>
    /// Spaces nupu sounds one second apart during contact after death.
    /// </summary>
    HPLCounter cntNupuInterval = new HPLCounter();

    /// <summary>
    /// Spaces explosion spawns every expAliveTime seconds while dead.
    /// </summary>
    HPLCounter expInterval = new HPLCounter();
    public float expAliveTime;
    public GameObject expPrefab;

    /// <summary>
    /// Maximum random deviation, in degrees per axis, added to each shot's rotation.
    /// </summary>
    public float diffAngle;

    /// <summary>
    /// Zeroes all velocity including vertical; gravity is added back later in the same Update.
    /// </summary>
    void noMove()
    {
        velocity = Vector3.zero;
        animator.SetBool("Walk", false);
    }

    /// <summary>
    /// Heads toward destination on the horizontal plane: the body yaws without tilting and velocity
    /// becomes direction times speed, which also clears vertical speed. direction is normalized
    /// before y is zeroed, so a target 45° above gives about 0.71 times speed on the ground.
    /// </summary>
    void chase()
    {
        velocity = Vector3.zero;

        animator.SetBool("Walk", true);
        direction = (destination - this.transform.position).normalized;
        direction.y = 0;
        this.transform.LookAt(new Vector3(destination.x, this.transform.position.y, destination.z));

        velocity = direction * speed;
    }
    // Use this for initialization
    void Start()
    {
        this.animator = this.GetComponent<Animator>();
        chrCtrl = this.GetComponent<CharacterController>();
        velocity = Vector3.zero;
        // Default destination 3 units ahead of the spawn facing; replaced by the player's position
        // once chasing.
        destination = this.transform.position;
        destination += this.transform.forward * 3;
        direction = this.transform.forward;
        recog = false;
        arrived = false;
        // Requires a root object named Player with a SoundManager in its children; it is also the
        // target for facing, distance and recognition.
        target = GameObject.Find("/Player");
        soundManager = target.GetComponentInChildren<SoundManager>();

        shotIntervalCounter.aliveTime = shotInterval;

        GetComponentInChildren<Rotator>().viewer = target;
        GetComponentInChildren<SpriteEye>().viewer = target;
        sprite = GetComponentInChildren<FlatShooterSprite>();

        // スプライト読み込み
        SpriteHolder sprites = GetComponentInChildren<SpriteHolder>();
        // Each non-blank line of filePath names a Resources path; sprites fill allSprites in order
        // and reading stops once the array is full, so extra lines are ignored and a short file
        // leaves later slots unset.
        StringReader stReader = new StringReader(filePath.text);
        int nCnt = 0;
        while (stReader.Peek() >= 0)
        {
            string sLine = stReader.ReadLine();
            if (sLine.Trim() == string.Empty) continue;

            sprites.allSprites[nCnt] = Resources.Load<Sprite>(sLine.Trim());
            nCnt++;
            if (nCnt >= sprites.allSprites.Length)
            {
                break;
            }
        }
        // Runs only after the array has been filled.
        sprite.allocateSprites();
        stReader.Close();

        attackCounter.aliveTime = attackInterval;
        // Finished counter makes the next step return true, so the first attack can start
        // immediately.
        attackCounter.end();

        cntNupuInterval.aliveTime = 1;

        expInterval.aliveTime = expAliveTime;
    }

    /// <summary>
    /// False while the sprite shows DAMAGE, ATTACK, DEAD or NUPU, or when no sprite was found;
    /// Update uses this to freeze steering and apply braking.
    /// </summary>
    bool isMovable()
    {
        if (!sprite) return false;

        switch(sprite.state){
            case (int)StateType.DAMAGE:
            case (int)StateType.ATTACK:
            case (int)StateType.DEAD:
            case (int)StateType.NUPU:
                return false;
            default:
                return true;
        }
    }

    void Update()
    {
        FlatShooterSprite fs = gameObject.GetComponentInChildren<FlatShooterSprite>();
        bool bAttacking = false;

        // ループ終了した
        if (fs)
        {
            // At the end of an animation loop an ATTACK loop fires once, then Ended lets the
            // Animator leave the state and the frame counter restarts.
            if (fs.m_bIsEndLoop)
            {
                switch ((StateType)fs.state)
                {
                    case StateType.DEAD:
                        break;
                    case StateType.ATTACK:
                        fire();
                        break;
                }
                animator.SetTrigger("Ended");
                fs.resetCurrentFrame();
            }
            // Sync every frame so the state checks below see the current Animator state.
            this.updateSprite();

            // While dead, every expAliveTime seconds one expPrefab spawns near the body, 0 to 4
            // units (integer Random.Range excludes 5) along a random direction built from the
            // flattened forward vector and a random whole-degree yaw.
            if(fs.state == (int)StateType.DEAD && expPrefab != null && expInterval.step(1))
            {
                this.transform.LookAt(target.transform);
                expInterval.reset();
                Vector3 genPoint = this.transform.position + this.transform.forward * 0.5f;
                Vector3 dirBase = this.transform.forward;
                dirBase.y = 0;
                dirBase = dirBase.normalized;

                Vector3 dir = dirBase;
                dir = Quaternion.LookRotation(dir) * Quaternion.Euler(90, 0, 0) * Quaternion.Euler(0, Random.Range(0, 360), 0) * dir;
                dir.Normalize();
                dir = dir * Random.Range(0, 5);

                GameObject go = (GameObject)Instantiate(expPrefab, dir + genPoint, Quaternion.identity);
                go.GetComponentInChildren<Rotator>().viewer = target;
                go.GetComponentInChildren<SpriteEye>().viewer = target;
            }

            // bAttacking holds for the whole ATTACK state: it blocks new chase and attack
            // decisions below and turns the body toward the player. BUNNY and ED also fire every
            // shotInterval seconds here, on top of the loop-end shot.
            if (fs.state == (int)StateType.ATTACK)
            {
                bAttacking = true;
                switch (enemyType)
                {
                    case EnemyType.BUNNY_1:
                    case EnemyType.BUNNY_2:
                    case EnemyType.ED:
                        if (shotIntervalCounter.step(1))
                        {
                            shotIntervalCounter.reset();
                            fire();
                        }
                        break;
                }
            }
        }

        // Movement and attack AI run on every stage type except FUN; a root object named StageInfo
        // must exist.
        if (GameObject.Find("/StageInfo").GetComponentInChildren<StageInfo>().stageType != StageInfo.StageType.FUN)
        {
            int currentState = animator.GetCurrentAnimatorStateInfo(1).fullPathHash;
            // No ranged attack before recognition or while AttackMove is in Haikai.
            bool bCanAttack = recog && currentState != ATTACK_MOVE_STATE_HAIKAI;

            if (!arrived)
            {
                // During damage, attack, death or nupu only the walk flag drops; velocity is kept
                // so a knockback can brake out below.
                if (!isMovable())
                {
                    animator.SetBool("Walk", false);
                }
                else if (recog && !bAttacking)
                {
                    destination = target.transform.position;
                    // Steering changes only when grounded; in the air the previous velocity
                    // carries on.
                    if (chrCtrl.isGrounded)
                    {
                        switch (enemyType)
                        {
                            case EnemyType.KEI_1:
                            case EnemyType.SEI_1:
                            case EnemyType.BUNNY_1:
                            case EnemyType.BUNNY_2:
                            case EnemyType.ED:

                                // These types stop once layer 1 reports InPosition, otherwise they
                                // close in.
                                if (currentState == ATTACK_MOVE_STATE_IN_POSITION)
                                {
                                    this.noMove();
                                }
                                else
                                {
                                    chase();
                                }
                                break;
                            // KEI_2 and SEI_2 always chase and never start the ranged attack; they
                            // hit through OnTriggerStay on contact.
                            case EnemyType.KEI_2:
                            case EnemyType.SEI_2:
                                chase();
                                bCanAttack = false;
                                break;
                        }
                    }
                }
                else
                {
                    // Not recognized, or already attacking: stand still.
                    velocity = Vector3.zero;

                    animator.SetBool("Walk", false);
                }

            }
            else
            {
                if (isMovable())
                {
                    velocity = Vector3.zero;
                }
                animator.SetBool("Walk", false);
            }

            // attack
            bCanAttack = bCanAttack && !bAttacking;
            // Because && short-circuits, attackCounter advances only on frames where the earlier
            // conditions hold, so the interval pauses otherwise.
            if (bCanAttack && recog && isMovable() && attackCounter.step(1))
            {
                attackCounter.reset();
                animator.SetBool("Walk", false);
                animator.SetTrigger("Fire");
                updateSprite();
            }

            // fire
            if (bAttacking)
            {
                // Slerp factor is deltaTime times turretRotationSmooth, e.g. 0.016 * 0.8 ≈ 0.013
                // of the remaining angle per frame.
                Quaternion rotation = Quaternion.LookRotation(target.transform.position - this.transform.position);
                transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * turretRotationSmooth);
            }
        }

        // While not movable, horizontal speed drops by 0.1 per frame, not scaled by time, and
        // vertical speed is kept; a knockback of 5 stops after 50 frames.
        if (!isMovable())
        {
            float vy = velocity.y;
            velocity.y = 0;
            float m = velocity.magnitude;
            float brakeSpeed = 0.1f;
            m -= brakeSpeed;
            if (m < 0) m = 0;
            velocity = velocity.normalized * m;
            velocity.y = vy;
        }

        if (!recog) {
            // The recognition check runs on every stage type, FUN included.
            checkRecognize();
        }

        // Gravity accumulates in velocity.y until chase or noMove resets it.
        velocity.y += Physics.gravity.y * Time.deltaTime;

        // Full 3D distance to the player, used by Animator transitions.
        animator.SetFloat("Distance", (target.transform.position - this.transform.position).magnitude);
        chrCtrl.Move(velocity * Time.deltaTime);
    }

    void FixedUpdate()
    {
    }

    /// <summary>
    /// Dying shows as DAMAGE, and any unknown hash is logged and shown as STAND.
    /// </summary>
    public void updateSprite()
    {
        int state = -1;

        int hash = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
        if (hash == STATE_DAMAGE)
        {
            state = (int)StateType.DAMAGE;
        }
        else if (hash == STATE_DYING)
        {
            state = (int)StateType.DAMAGE;
        }
        else if (hash == STATE_DEAD)
        {
            state = (int)StateType.DEAD;
        }
        else if (hash == STATE_ATTACK)
        {
            state = (int)StateType.ATTACK;
        }
        else if (hash == STATE_WALK)
        {
            state = (int)StateType.WALK;
        }
        else if (hash == STATE_STAND)
        {
            state = (int)StateType.STAND;
        }
        else if (hash == STATE_NUPU)
        {
            state = (int)StateType.NUPU;
        }
        else
        {
            Debug.Log("Unknown State:" + hash);
            state = (int)StateType.STAND;
        }

        if (state >= 0 && sprite)
        {
            // On a state change, restart the sprite frame and clear a pending Ended so a loop end
            // from the previous state cannot end the new one.
            if (sprite.state != state)
            {
                sprite.resetCurrentFrame();
                animator.ResetTrigger("Ended");
            }
            sprite.state = state;
        }
    }
    
    /// <summary>
    /// KEI starts at DAMAGE, SEI at SEI_0 and BUNNY at BUNNY_0, then 0, 2 or 4 is added at random
    /// plus 1 on death; e.g. SEI, random 2, dead gives SEI_0 + 5. ED returns ED_DAMAGE_IF_1 or the
    /// next index, with no death offset.
    /// </summary>
    private int getSEIndex(bool bIsDead)
    {
        int nRet = (int)SoundManager.SoundEffectType.DAMAGE;
        switch (enemyType)
        {
            case EnemyType.KEI_1:
            case EnemyType.KEI_2:
                break;
            case EnemyType.SEI_1:
            case EnemyType.SEI_2:
                nRet = (int)SoundManager.SoundEffectType.SEI_0;
                break;
            case EnemyType.BUNNY_1:
            case EnemyType.BUNNY_2:
                nRet = (int)SoundManager.SoundEffectType.BUNNY_0;
                break;
            case EnemyType.ED:
                nRet = Random.Range(0, 2) + (int)SoundManager.SoundEffectType.ED_DAMAGE_IF_1;
                return nRet;
        }
        if (nRet < 0) return -1;
        nRet += Random.Range(0, 3) * 2;

        if (bIsDead)
        {
            nRet++;
        }

        return nRet;
    }

    /// <summary>
    /// Plays a non-death sound for this type; OnTriggerStay calls it once per second while the
    /// player touches the dead body.
    /// </summary>
    public void nupu()
    {
        int nIndex = getSEIndex(false);
        if(nIndex >= 0) soundManager.play(nIndex);
    }


    public void damage(int nDamage)
    {
        int prevHP = m_nHP;
        m_nHP -= nDamage;

        switch (enemyType)
        {
            case EnemyType.ED:
                break;
            default:
                animator.SetBool("Walk",false);
                break;
        }

        bool bDie = false;
        if (m_nHP <= 0)
        {
            // Score is granted only on the hit that takes HP from positive to zero or below, so
            // later hits on a corpse add nothing; ED adds 100000 more and one blue orb. Radius 0
            // shrinks the CharacterController capsule.
            if (prevHP > 0)
            {
                gameObject.GetComponent<CharacterController>().radius = 0;
                PlayerControl p = target.GetComponentInChildren<PlayerControl>();
                p.score += 8000;
                switch (enemyType)
                {
                    case EnemyType.ED:
                        p.score += 100000;
                        p.addBlueOrb(1);
                        break;
                }
            }
            // HP is clamped at 0, and Die is triggered again on each hit to a dead enemy.
            m_nHP = 0;
            animator.SetBool("Alive", false);
            animator.SetTrigger("Die");
            bDie = true;
        }
        else
        {
            // ED gets no damage animation here, and below no frame reset or knockback.
            switch (enemyType)
            {
                case EnemyType.ED:
                    break;
                default:
                    animator.SetTrigger("Damage");
                    break;
            }
        }

        int nIndex = getSEIndex(bDie);
        if (nIndex >= 0) soundManager.play(nIndex);
        if (sprite)
        {
            switch (enemyType)
            {
                case EnemyType.ED:
                    break;
                default:
                    sprite.resetCurrentFrame();
                    break;
            }
        }
        // Faces the player horizontally; non-ED types then get velocity 5 straight backwards,
        // which Update brakes while the damage state blocks movement.
        this.transform.LookAt(new Vector3(target.transform.position.x, this.transform.position.y, target.transform.position.z));
        switch (enemyType)
        {
            case EnemyType.ED:
                break;
            default:
                this.velocity = this.transform.forward;
                this.velocity *= -1;
                this.velocity *= 5;
                break;
        }
        setRecog();
        updateSprite();
    }

    /// <summary>
    /// The Recog trigger fires only on the first recognition; later calls just keep recog true.
    /// </summary>
    void setRecog()
    {
        if (!recog)
        {
            animator.SetTrigger("Recog");
        }
        recog = true;
    }

    /// <summary>
    /// Forces death: Die trigger, plus DEAD sprite state if a FlatShooterSprite sits on this same
    /// object.
    /// </summary>
    public void die()
    {
        animator.SetTrigger("Die");
        FlatShooterSprite fs = GetComponent<FlatShooterSprite>();
        if (fs)
        {
            fs.state = (int)StateType.DEAD;
        }
    }

    /// <summary>
    /// Spawns one shot, or two for ED, 0.5 units ahead after facing destination horizontally. Each
    /// shot gets a random yaw and pitch within ±diffAngle degrees through Rotate in its own space,
    /// and its velocity is its forward vector times the prefab's EnemyShot speed, or 1 when that
    /// speed is not positive.
    /// </summary>
    private void fire()
    {
        int nShotNum = 1;
        switch (enemyType)
        {
            case EnemyType.ED:
                nShotNum = 2;
                break;
        }
        for (int i = 0; i < nShotNum; i++)
        {
            direction = this.transform.forward;
            direction.y = 0;
            Vector3 dest = new Vector3(destination.x, this.transform.position.y, destination.z);
            this.transform.LookAt(dest);

            Vector3 genPos = this.transform.position;
            genPos += (direction * 0.5f);

            switch (enemyType)
            {
                case EnemyType.ED:
                    // Rotating up by 90° about the flat forward axis gives a sideways vector; shot
                    // 0 spawns 3 units to one side, shot 1 to the other, both 1.5 units higher.
                    Quaternion rot = Quaternion.AngleAxis(90, direction.normalized);
                    Vector3 genPosDiff = rot * Vector3.up;
                    genPosDiff.Normalize();
                    genPosDiff *= 3 * (i == 0 ? 1 : -1);
                    genPos += genPosDiff;
                    genPos += new Vector3(0,1.5f,0);
                    break;
            }

            GameObject go = (GameObject)Instantiate(shotPrefab, genPos,Quaternion.identity);
            float speed = 1;
            EnemyShot es = go.GetComponent<EnemyShot>();
            if (es && es.speed > 0)
            {
                speed = es.speed;
            }
            Vector3 shotDir = this.transform.forward;
            Vector3 shotDirDiff = new Vector3(Random.Range(-diffAngle,diffAngle), Random.Range(-diffAngle, diffAngle), 0);
            switch (enemyType)
            {
                case EnemyType.ED:
                    if((this.transform.position - target.transform.position).magnitude < 8)
                    {
                        // -(i*2-1) is +1 for shot 0 and -1 for shot 1, so within 8 units ED's pair
                        // splays ±40° in yaw and tilts 30° about x; farther away ±10° and 5°.
                        shotDirDiff.y += -(i * 2 - 1) * 40;
                        shotDirDiff.x += 30;
                    }
                    else
                    {
                        shotDirDiff.y += -(i * 2 - 1) * 10;
                        shotDirDiff.x += 5;
                    }
                    break;
            }
            shotDir = shotDir.normalized;
            go.transform.forward = shotDir;
            go.transform.Rotate(shotDirDiff);
            shotDir = go.transform.forward;
            go.GetComponentInChildren<EnemyShot>().velocity = shotDir * speed;
        }
    }

    /// <summary>
    /// Needs the player within recogDistance and within angleInSight degrees of forward, a cone 2 *
    /// angleInSight wide; the linecast ignores layer 8 and sets recog only when it hits a collider
    /// on another layer.
    /// </summary>
    private bool checkRecognize()
    {
        if (recog) return true;
        if ((target.transform.position - this.transform.position).magnitude > recogDistance) return false;

        if (Vector3.Angle(target.transform.position - this.transform.position, this.transform.forward) <= angleInSight)
        {
            int mask = 1 << 8;
            mask = ~mask;
            if (Physics.Linecast(this.transform.position, target.transform.position, mask))
            {
                setRecog();
            }
        }
        return false;
    }

    /// <summary>
    /// Leaving contact clears nupu on both the player and this Animator.
    /// </summary>
    void OnTriggerExit(Collider collisionInfo)
    {
        if (collisionInfo.gameObject.tag == "Player")
        {
            PlayerControl p = collisionInfo.gameObject.GetComponentInChildren<PlayerControl>();
            p.setNupu(false);
            animator.SetBool("Nupu",false);
        }
    }

    /// <summary>
    /// Alive KEI_2 and SEI_2 that have recognized the player deal attackDamage every attackInterval
    /// seconds of contact, except while showing DAMAGE or DEAD; other live types do nothing here.
    /// </summary>
    void OnTriggerStay(Collider collisionInfo)
    {
        if (collisionInfo.gameObject.tag == "Player")
        {
            if (m_nHP > 0)
            {
                switch (enemyType)
                {
                    case EnemyType.KEI_2:
                    case EnemyType.SEI_2:
                        if (!recog) return;
                        switch (sprite.state)
                        {
                            case (int)StateType.DAMAGE:
                            case (int)StateType.DEAD:
                                return;
                            default:
                                if (attackCounter.step(1))
                                {
                                    animator.SetBool("Walk", false);
                                    animator.SetTrigger("Fire");
                                    attackCounter.reset();
                                    PlayerControl player = collisionInfo.gameObject.GetComponentInChildren<PlayerControl>();
                                    player.damage(attackDamage);
                                }
                                
                                break;
                        }
                        break;
                }

            }
            else
            {
                // A dead non-ED body puts both sides into nupu on contact, then plays a nupu sound
                // every second of continued contact.
                switch (enemyType)
                {
                    case EnemyType.ED:
                        return;
                }
                if (sprite.state != (int)StateType.NUPU)
                {
                    PlayerControl player = collisionInfo.gameObject.GetComponentInChildren<PlayerControl>();
                    player.setNupu(true);
                    animator.SetBool("Nupu", true);
                    updateSprite();
                }

                // Counts only during contact frames, so time apart does not add up.
                if (cntNupuInterval.step(1))
                {
                    cntNupuInterval.reset();
                    this.nupu();
                }
            }
        }
    }
}
