/*
 * Drives the first-person player. Start finds the canvas texts, hides the clear and game-over
 * labels, counts the blue orbs the stage needs and locks the cursor. Update then handles cursor
 * locking, falling, the retry input after death and held-fire shooting. Pickups, enemy hits and
 * trigger contacts call the public methods, which change hp, ammo, score or the orb count and then
 * call updateText, which clamps those values and refreshes the HUD and face. Collecting all blue
 * orbs clears the stage and also makes the player immune to damage.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerControl : MonoBehaviour {

    /// <summary>
    /// Static, so every PlayerControl shares it; fire sets it to the last object a ray hit, or to
    /// null on a miss.
    /// </summary>
    static GameObject targetGameObject;
    
    /// <summary>
    /// Screen center in pixels, fixed once in Start; integer division means a 1921-pixel-wide
    /// screen gives x = 960.
    /// </summary>
    private Vector3 center;
    public GameObject hitEffectPrefab;

    private GameObject bukiUI;

    public float maxDistance;

    // 毎フレーム射撃できないようにインターバルを計算するカウンター
    HPLCounter shotInterval = new HPLCounter();

    // 戦闘前の体力
    public int hpMax;

    // プレイヤーの体力
    public int hp;

    // 体力を表示するテキスト
    public Text hpText;

    // 弾数を表示するテキスト
    public Text ammoText;

    // 獲得点数を表示するテキスト
    public Text scoreText;

    // 青球の数を表示するテキスト
    public Text blueOrbText;

    // 初期画面の生存カウンター
    HPLCounter firstCommentAliveCounter = new HPLCounter();

    // 弾数
    private int ammo;

    // 獲得点数
    public int score;

    // 青球の数
    private int blueOrbNum;

    // 総青球の数
    private int allBlueOrbNum;

    // プレイヤーの顔のマネージャ
    public FaceManager faceMgr;

    // HPLPowerUpMgr
    HPLPowerUpMgr powerUpMgr;

    // 黒球取得時の射撃インターバル
    public float blackShotInterval;

    // 効果音のマネージャ
    public SoundManager soundManager;

    // 操作用ボタンのグループ
    private CanvasGroup buttonGroup;

    // 死亡後演出用カウンター
    HPLCounter afterDeadCounter = new HPLCounter();

    // 生存フラグ
    public bool alive;

    // 死亡演出時間
    public float afterDeadTime;

    // ステージ別情報
    private GameObject stageInfo;

	// Use this for initialization
	void Start () {
        // 初期化
        alive = true;

        GameObject firstCommentText = GameObject.Find("/Canvas/FirstCommentText");
        firstCommentText.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
        // Update hides the opening text once this counter's step reports true.
        firstCommentAliveCounter.aliveTime = 3.0f;

        // ステージクリア表示をすべて透明にする
        GameObject stageClearText = GameObject.Find("/Canvas/StageClearText");
        stageClearText.GetComponent<CanvasRenderer>().SetAlpha(0.0f);

        // ゲームオーバー表示をすべて透明にする
        GameObject gameOverText = GameObject.Find("/Canvas/GameOverText");
        gameOverText.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
       
        // 画面の中心
        center = new Vector3(Screen.width / 2, Screen.height / 2, 0);

        // 武器UIを取得
        bukiUI = GameObject.Find("BukiUI");

        // hpを初期化
        hp = hpMax;

        // hpを表示するテキストを取得
        hpText = GameObject.Find("/Canvas/UIImage/HPText").GetComponent<Text>();

        // ammoを表示するテキストを取得
        ammoText = GameObject.Find("/Canvas/UIImage/AmmoText").GetComponent<Text>();

        // scoreを表示するテキストを取得
        scoreText = GameObject.Find("/Canvas/UIImage/ScoreText").GetComponent<Text>();

        // blueOrbを表示するテキストを取得
        blueOrbText = GameObject.Find("/Canvas/UIImage/BlueOrbText").GetComponent<Text>();

        // buttonGroupを取得
        buttonGroup = GameObject.Find("/Canvas/NextButton").GetComponent<CanvasGroup>();
        // The next-stage button stays hidden and unclickable until addBlueOrb finds every blue orb
        // collected.
        buttonGroup.interactable = false;
        buttonGroup.alpha = 0;

        // 死亡後演出用カウンターを初期化
        afterDeadCounter.aliveTime = afterDeadTime;

        // ステージ別情報を取得
        stageInfo = GameObject.Find("/StageInfo");

        // 変数を初期化
        score = 0;
        blueOrbNum = 0;
        allBlueOrbNum = 0;

        // シーンに存在する青球の総数を取得
        GameObject[] gameObjects;
        // Every object tagged Item is expected to carry an Ammo component, and only the BLUE_ORB
        // ones count. If there are none, the total stays 0 and 0 >= 0 treats the stage as cleared
        // from the start, so damage is ignored and cursor toggling is skipped.
        gameObjects = GameObject.FindGameObjectsWithTag("Item");
        foreach (GameObject go in gameObjects)
        {
            Ammo ammo = go.GetComponent<Ammo>();
            if (ammo.itemType == Ammo.ItemType.BLUE_ORB)
            {
                allBlueOrbNum++;
            }
        }
        // ステージ3だったら
        if (GameObject.Find("/ED") != false)
        {
            // When a root object named ED exists, the total is one higher than the tagged blue
            // orbs, so clearing needs one more orb count.
            allBlueOrbNum++;
        }

        // HPLPowerUpMgrを取得
        powerUpMgr = this.gameObject.GetComponent<HPLPowerUpMgr>();

        // 射撃のインターバルを初期化
        shotInterval.aliveTime = blackShotInterval;

        // 弾数を初期化
        ammo = 100;

        // 顔マネージャを取得
        faceMgr = GameObject.Find("/Canvas/UIImage/Face").GetComponent<FaceManager>();

        // カーソルを非表示にロック
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        // Fills the HUD once so it shows the starting values before any pickup or hit.
        updateText();
	}

    // 更新
    private void updateText()
    {
        // These clamps write back to the fields, so a negative value is lost, not just hidden:
        // score 50 minus a 100-point hit becomes -50 and is stored as 0.
        if (score < 0) score = 0;
        if (ammo < 0) ammo = 0;
        if (hp < 0) hp = 0;

        // 弾数を表示
        ammoText.text = "" + ammo;

        // hpを表示
        hpText.text = "" + hp;

        // 得点を表示
        scoreText.text = "" + score;

        // 青球の数を表示
        blueOrbText.text = "" + blueOrbNum + "/" + allBlueOrbNum;

        // faceMgrのhpを設定
        faceMgr.setHP(hp);
    }
	
    // Update is called once per frame
    void Update () {

        // ゲーム開始時の説明文を消す
        if (firstCommentAliveCounter.step(1f))
        {
            GameObject.Find("/Canvas/FirstCommentText").GetComponent<CanvasRenderer>().SetAlpha(0.0f);
        }

        // 武器UIに現在のPowerUp状態を反映させる
        bukiUI.GetComponent<Animator>().SetBool("Black", powerUpMgr.enable);

        // 全ての青球を取得した場合は
        if (blueOrbNum >= allBlueOrbNum)
        {
            // 何もしない
        }
        else if (Cursor.lockState != CursorLockMode.Locked
            && Input.GetButtonDown("Fire1"))
        {
            // While the stage is paused, a click does not re-lock the cursor. The whole
            // lock/unlock block is skipped after clearing, which keeps the cursor that addBlueOrb
            // freed.
            if (!stageInfo.GetComponent<Pausable>().stopTime)
            {
                // クリックでロック
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }
        else if (Cursor.lockState == CursorLockMode.Locked
            && Input.GetButtonDown("Fire2"))
        {
            // Fire2でロック解除
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        // 一時停止中は何もしない
        if (stageInfo.GetComponent<Pausable>().stopTime) return;

        // プレイヤーが生きていて
        if (alive)
        {
            // ビルから落ちた場合
            if (transform.position.y < -20)
            {
                // Falling below y = -20 counts as death. Clearing alive before die means this
                // check fires only once.
                hp = 0;
                alive = false;
                die();

            }
        }

        // プレイヤーがしんでいたら
        if (!alive)
        {
            // 死亡時演出用のカウンターが経過していて
            if (afterDeadCounter.step(1f))
            {
                // Fire1を押したら
                if (Input.GetButtonDown("Fire1"))
                {
                    // After the death delay, Fire1 picks the scene by stage type: STAGE_1 restarts
                    // at FirstTalk, INF_ and FUN return to Title, and the others load SecondScene,
                    // ThirdScene, LastBattle or Sample.
                    switch (stageInfo.GetComponent<StageInfo>().stageType)
                    {
                        case StageInfo.StageType.STAGE_1:
                            SceneManager.LoadScene("FirstTalk");
                            break;
                        case StageInfo.StageType.STAGE_2:
                            SceneManager.LoadScene("SecondScene");
                            break;
                        case StageInfo.StageType.STAGE_3:
                            SceneManager.LoadScene("ThirdScene");
                            break;
                        case StageInfo.StageType.LAST_BATTLE:
                            SceneManager.LoadScene("LastBattle");
                            break;
                        case StageInfo.StageType.INF_:
                        case StageInfo.StageType.FUN:
                            SceneManager.LoadScene("Title");
                            break;
                        case StageInfo.StageType.SAMPLE:
                            SceneManager.LoadScene("Sample");
                            break;
                    }
                }
            }
        }

        // Playerが生きていたら
        if (alive)
        {
            // Fire1が押された時、
            if (Input.GetButton("Fire1"))
            {
                // 自機の射撃インターバルカウンターが経過していたら射撃
                if (shotInterval.step(1.5f))
                {
                    // A shot fires only while Fire1 is held and the interval counter's step
                    // reports true. reset then starts the next interval, whose length Start took
                    // from blackShotInterval.
                    fire();
                    shotInterval.reset();
                }
            }
            else
            {
                shotInterval.end();
            }
        }

    }

    // 射撃
    private void fire()
    {
        // 空撃ち状態なら弾を撃てない
        if (ammo <= 0) return;

        // プレイヤーが生きていなかったら撃てない
        if (alive == false) return;

        // 射撃UIのアニメーションを再生
        bukiUI.GetComponent<GunUI>().fire();

        // パワーアップ状態かどうかで撃つ弾の本数を決定
        int nBulletNum = (powerUpMgr.enable == true) ? 3 : 1;

        // 所持弾数減らす
        ammo--;

        // 弾の本数分射撃
        for (int i = 0; i < nBulletNum; ++i)
        {
            //--------------------------------
            // レイの作成
            //--------------------------------
            // 画面の中心を通るレイを作る
            Ray ray = Camera.main.ScreenPointToRay(center);
            // During a power-up, one ammo pays for three rays. Each ray is tilted -5 degrees about
            // the world X axis and then rotated i*120 degrees around the original center
            // direction, giving rays at 0, 120 and 240 degrees around the crosshair.
            if (nBulletNum > 1)
            {
                // カメラのＸ方向を軸に回転して、前方向に向けてるベクトルを足し下にして
                Vector3 eulerCam = ray.direction;
                ray.direction = Quaternion.Euler(-5.0f,0,0) * ray.direction;

                // 元のレイの方向を軸に回転してずらす
                ray.direction = Quaternion.AngleAxis(i * 120, eulerCam) * ray.direction;
            }
            if (ammo < 0) ammo = 0;

            //--------------------------------
            // レイを飛ばす
            //--------------------------------
            RaycastHit hit;

            // Rays reach at most maxDistance. A hit spawns the effect at the contact point and a
            // miss spawns it at the ray's far end; both effects are turned to face the player.
            if (Physics.Raycast(ray, out hit, maxDistance))
            {
                // 当たったオブジェクトを記憶
                targetGameObject = hit.collider.gameObject;

                // ヒットエフェクトを排出
                GameObject hitEffect = (GameObject)Instantiate(hitEffectPrefab, hit.point, Quaternion.identity);
                hitEffect.transform.LookAt(
                    this.gameObject.transform,
                    Vector3.up);

                // ダメージを与える
                EnemyController ec = targetGameObject.GetComponent<EnemyController>();
                // Only objects with an EnemyController take damage, 20 per ray, so a powered-up
                // shot whose three rays strike one enemy deals 60.
                if (ec)
                {
                    ec.damage(20);
                }
            }
            else
            {
                // ヒットエフェクトを排出
                GameObject hitEffect = (GameObject)Instantiate(hitEffectPrefab, ray.GetPoint(maxDistance), Quaternion.identity);
                hitEffect.transform.LookAt(
                    this.gameObject.transform,
                    Vector3.up);

                // あたっていないのでnullをセット
                targetGameObject = null;
            }
        }

        // オーディオを再生
        soundManager.play(Random.Range(0, 3));

        updateText();
    }


    // プレイヤーが死んだら
    private void die()
    {
        // Costs 10000 points, with updateText stopping the score at 0. It then shrinks the
        // CharacterController, disables movement and mouse look and shows the game-over text; the
        // cursor becomes visible but stays locked here.
        score -= 10000;
        updateText();

        // コントローラーを止める
        GetComponentInParent<CharacterController>().height = 0.1f;
        GetComponentInParent<CharacterMotor>().canControl = false;
        GetComponentInParent<MouseLook>().enabled = false;

        GameObject gameOverText = GameObject.Find("/Canvas/GameOverText");
        gameOverText.GetComponent<CanvasRenderer>().SetAlpha(1.0f);

        // カーソルのロックを解除
        Cursor.visible = true;

    }

    // ダメージ
    public void damage(int dmg)
    {
        // ステージクリアしていたら無敵
        if (blueOrbNum >= allBlueOrbNum) return;
        
        // ダメージを受けたらスコアを下げる
        score -= 100;
        // The score penalty and hit sound still apply when the player is already dead, since only
        // a cleared stage returns early.
        updateText();

        // 被弾オーディオを再生
        soundManager.play(22);

        // ダメージ前の体力を記憶しておく
        int nPreHP = hp;
        hp -= dmg;

        // 体力が０以下になったら０に補正
        if (hp <= 0)
        {
            hp = 0;
            alive = false;
            // nPreHP makes die run only on the hit that takes hp from above zero to zero, so later
            // hits do not repeat the 10000-point penalty.
            if (nPreHP > 0) die();
        }

        // 画面が赤くなるようにカラーを設定
        GameObject ptDamageEffect = GameObject.Find("/Canvas/DamageEffect");
        // The red flash runs only if a Canvas object named DamageEffect exists; the hit itself is
        // applied either way.
        if (ptDamageEffect == true)
        {
            DamageEffect de = ptDamageEffect.GetComponent<DamageEffect>();
            de.start();
        }
        else
        {
            // 警告　ダメージを受け取ったが、速攻エフェクトは表示できない。
        }

        // 顔マネージャが体力に反応するように
        updateText();
    }

    public void addHP(int hpAdd)
    {
        // ヘルス取得したら、顔マネージャのHPが変更するために
        // 顔マネージャに通知
        score += 1000;
        // Health over hpMax is cut back, so hp 90 + 30 with hpMax 100 ends at 100. The 1000 points
        // are awarded even when hp was already full.
        hp += hpAdd;

        // 体力が最大値を超えたら補正
        if (hp > hpMax) hp = hpMax;
        updateText();
    }

    public void addAmmo(int ammoAdd)
    {
        score += 500;
        // Ammo has no upper bound, unlike hp.
        ammo += ammoAdd;
        updateText();
        
    }

    // 青球取得自体も得点
    public void addBlueOrb(int nNum)
    {
        // Each call adds 10000 points whatever nNum is. Reaching the total clamps the count, shows
        // the clear text, enables the button and frees the cursor; with a total of 5 and 4 held,
        // addBlueOrb(2) stores 5.
        score += 10000;

        // 青球を取得したら
        blueOrbNum += nNum;

        // ステージクリアしたら
        if (blueOrbNum >= allBlueOrbNum)
        {
            // 青球数のマックス補正
            blueOrbNum = allBlueOrbNum;

            GameObject stageClearText = GameObject.Find("/Canvas/StageClearText");
            stageClearText.GetComponent<CanvasRenderer>().SetAlpha(1.0f);

            // ボタンも表示
            buttonGroup.interactable = true;
            buttonGroup.alpha = 1.0f;

            // カーソルを表示
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        updateText();
    }

    public void addBlackOrb(int nNum)
    {
        // The power-up started here makes fire shoot three rays while HPLPowerUpMgr.enable stays
        // true.
        score += 8000;

        // パワーアップ状態開始
        powerUpMgr.start();
        updateText();
    }

    void OnTriggerStay(Collider collisionInfo)
    {
        // 当たってるオブジェクトを取得
        GameObject hitObject;
        hitObject = collisionInfo.gameObject;

        // タグを取得　"EnemyShot"タグだったら
        string tag;
        tag = hitObject.tag;

        // OnTriggerStay runs every physics step during overlap, so a touching enemy shot deals
        // damage repeatedly. It uses the EnemyShot damage from the object or its children, or 5 if
        // there is none.
        if (tag == "EnemyShot")
        {
            int dmg = 5;
            EnemyShot es = collisionInfo.gameObject.GetComponentInChildren<EnemyShot>();

            if (es) dmg = es.damage;

            damage(dmg);
        }
    }

    // アイテム取得エフェクト
    internal void flashItemGetEffect()
    {
        GameObject flashGameObject;
        // The pickup flash reuses the DamageEffect component on a separate ItemGetEffect object.
        flashGameObject = GameObject.Find("/Canvas/ItemGetEffect");
        DamageEffect de;
        de = flashGameObject.GetComponent<DamageEffect>();
        de.start();
    }

    //ぬぷー空間に行けるかどうか。
    public void setNupu( bool bIsNupu )
    {
        //とりあえず、ぬぷー空間に侵入したら1点付与。
        score++;

        //一応、手持ち銃のアニメーションパラメーターを設定
        Animator gunAnimator;
        // The score gains one point on every call, true or false; the flag only sets the gun
        // Animator's Nupu parameter.
        gunAnimator = bukiUI.GetComponent<Animator>();
        gunAnimator.SetBool("Nupu", bIsNupu);
    }
}
