// The game's scenes, built in code as Unity would load them from its scene files (which are not
// part of this repository). The example program and the tests both play these.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using StageType = StageInfo.StageType;
using NextType = ClearNext.NextType;
using EnemyType = EnemyController.EnemyType;
using Mode = UnityEngine.AnimatorConditionMode;

public static class Scenes
{
    // 最後に組み立てたステージの敵の弾（プレハブ）
    public static GameObject enemyShot;

    public static void Register()
    {
        // Several scene names can share one builder: SecondScene and Office1 build the same stage,
        // and so do ThirdScene and sci.
        Engine.scenes["Title"] = Title;
        Engine.scenes["test"] = () => Stage(StageType.STAGE_1, NextType.GROUND);
        Engine.scenes["SecondScene"] = Engine.scenes["Office1"] = () => Stage(StageType.STAGE_2, NextType.OFFICE);
        Engine.scenes["ThirdScene"] = Engine.scenes["sci"] = () => Stage(StageType.STAGE_3, NextType.SCI);
        Engine.scenes["LastBattle"] = () => Stage(StageType.LAST_BATTLE, NextType.LAST_BATTLE, true);
        Engine.scenes["Sample"] = () => Stage(StageType.SAMPLE, NextType.SAMPLE);
        Engine.scenes["Fun"] = () => Stage(StageType.FUN, NextType.FUN);
        Engine.scenes["Inf"] = Inf;
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        // The position is local to the parent. With no parent the object is a root, which
        // Engine.Load destroys on the next load unless it is kept.
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    // タイトル：メニュー、ステージ選択、ゲームオーバーのボタンとシステムデータ
    public static void Title()
    {
        var canvas = Make("Canvas").transform;
        Make("TitleMenu", canvas).AddComponent<TitleScene>();
        Make("StageSelect", canvas).AddComponent<First>();
        Make("GameOverMenu", canvas).AddComponent<Quit>();
        Make("SystemData").AddComponent<SystemData>();
    }

    // ステージ：プレイヤー、UI、床、アイテム、敵（最後の戦いにはボスのED）。敵の弾とヒットエフェクトはプレハブ
    public static void Stage(StageType type, NextType next, bool boss = false)
    {
        var stageInfo = Make("StageInfo");
        stageInfo.AddComponent<StageInfo>().stageType = type;
        stageInfo.AddComponent<Pausable>();

        var hitEffect = Make("HitEffect");
        hitEffect.AddComponent<Effect>();
        // Hit is the effect's only state and so its default. The stub Animator enters it at its
        // first Step, one frame after a clone appears, sending quit and running EffectEnd.
        hitEffect.AddComponent<Animator>().controller = new AnimatorController { layers = { new AnimatorLayer {
            name = "Base Layer", states = { new AnimatorState { name = "Hit", animationEvent = "quit", behaviours = { new EffectEnd() } } } } } };
        // Taken out of the scene so that it serves only as the template that PlayerControl's
        // hitEffectPrefab points to.
        Engine.Prefab(hitEffect);

        // Starts at (0, 1, 0), the point Host.Pick returns the player to.
        var player = Make("Player", null, 0, 1, 0);
        player.tag = "Player";
        player.AddComponent<CharacterController>();
        player.AddComponent<CharacterMotor>();
        player.AddComponent<MouseLook>();
        var source = player.AddComponent<AudioSource>();
        var sound = player.AddComponent<SoundManager>();
        sound.clips = new List<AudioClip>();
        sound.seList = Resources.Load<TextAsset>("SEList");
        // Sound effects and music share one AudioSource, so its played list counts both.
        sound.seSource = sound.musicSource = source;
        player.AddComponent<HPLPowerUpMgr>().aliveTime = 10;
        var control = player.AddComponent<PlayerControl>();
        control.hitEffectPrefab = hitEffect;
        control.maxDistance = 50;
        control.hpMax = 100;
        control.blackShotInterval = 0.2f;
        control.soundManager = sound;
        // 2 s. Program.Death waits 60 frames before pressing Fire1 again.
        control.afterDeadTime = 2;
        var camera = Make("Camera", player.transform, 0, 0.6f, 0);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        var canvas = Make("Canvas").transform;
        // Program.Show lists these texts while their renderer alpha is above 0.
        foreach (var (name, text) in new[] { ("FirstCommentText", "青球を全て集めろ！"), ("StageClearText", "STAGE CLEAR"), ("GameOverText", "GAME OVER") })
        {
            var go = Make(name, canvas);
            go.AddComponent<CanvasRenderer>();
            go.AddComponent<Text>().text = text;
        }
        foreach (var name in new[] { "DamageEffect", "ItemGetEffect" })
        {
            var go = Make(name, canvas);
            go.AddComponent<CanvasRenderer>();
            go.AddComponent<DamageEffect>().aliveTime = 1;
        }
        var pause = Make("Pause", canvas).AddComponent<CanvasGroup>();
        pause.alpha = 0;
        pause.interactable = false;
        var nextButton = Make("NextButton", canvas);
        nextButton.AddComponent<CanvasGroup>();
        nextButton.AddComponent<ClearNext>().nextType = next;
        var ui = Make("UIImage", canvas).transform;
        // These texts sit under /Canvas/UIImage, the path Host.Hud reads.
        foreach (var name in new[] { "HPText", "AmmoText", "ScoreText", "BlueOrbText" }) Make(name, ui).AddComponent<Text>();
        var face = Make("Face", ui);
        face.AddComponent<FaceManager>().anim = face.AddComponent<Animator>();

        var buki = Make("BukiUI");
        buki.AddComponent<Animator>();
        buki.AddComponent<GunUI>().soundManager = sound;

        var floor = Make("Floor").AddComponent<BoxCollider>();
        // A 200 by 1 by 200 box centred at y -0.5 spans y -1 to 0, so its top is the ground at y
        // 0.
        floor.center = new Vector3(0, -0.5f, 0);
        floor.size = new Vector3(200, 1, 200);

        // The items stand in a row at z -6, with x from -6 to 6. Each is named after its enum
        // value, so Host.Pick finds it as "/AID", "/AMMO" and so on.
        Item(Ammo.ItemType.AID, 30, -6, -6);
        Item(Ammo.ItemType.AMMO, 50, -3, -6);
        Item(Ammo.ItemType.BLACK_ORB, 20, 0, -6);
        Item(Ammo.ItemType.BLUE_ORB, 10, 3, -6);
        Item(Ammo.ItemType.BLUE_ORB, 10, 6, -6);

        // Only the enemy shot gets the EnemyShot tag and a 0.4 cube trigger. The swing has
        // neither.
        enemyShot = Shot("EnemyShot", 5);
        enemyShot.tag = "EnemyShot";
        var shotTrigger = enemyShot.AddComponent<BoxCollider>();
        shotTrigger.isTrigger = true;
        shotTrigger.size = new Vector3(0.4f, 0.4f, 0.4f);
        var swing = Shot("Swing", 0);  // 近接の敵の攻撃の終わり：当たらずすぐ消える

        // One controller is shared by both enemies. Each Animator keeps its own current states, so
        // the enemies still change state separately. In AttackMove, Attack goes to InPosition
        // below 10 and back above 12, and to Haikai above 30 and back below 25. At a distance of
        // 11, an enemy stays in whichever of Attack or InPosition it is already in.
        var enemyAnimator = EnemyAnimator();
        Enemy("Kei", EnemyType.KEI_1, -12, 30, enemyAnimator, enemyShot);
        Enemy("Kei2", EnemyType.KEI_2, 12, 30, enemyAnimator, swing);
        // Only LastBattle goes on to build the explosion prefab and the boss ED.
        if (!boss) return;
        var explosion = Make("Explosion");
        explosion.AddComponent<EffectSp>();
        // 16 copies of one sprite fill 8 directions × 1 state × 2 frames.
        Animated(explosion, 1, Enumerable.Repeat(Resources.Load<Sprite>("Effect/explosion"), 16).ToArray());
        Engine.Prefab(explosion);
        var ed = Enemy("ED", EnemyType.ED, 0, 40, enemyAnimator, enemyShot).GetComponent<EnemyController>();
        // ED gets 200 HP instead of the 60 that each Enemy starts with, plus the explosion prefab.
        ed.m_nHP = 200;
        ed.expPrefab = explosion;
    }

    // エンドレス：ステージに、敵とアイテムを生み出し続ける Inf
    public static void Inf()
    {
        // The full stage is built first, so enemyShot is set before the prefabs below use it.
        Stage(StageType.INF_, NextType.INF_);
        var inf = Make("Inf").AddComponent<Inf>();
        inf.genAliveTime = 3;
        inf.itemAliveTime = 2;
        var animator = EnemyAnimator();
        // Built at x 0, z 0 and then removed from the scene, children included, by Engine.Prefab,
        // so they act only as templates.
        inf.prefabs = new[] { Enemy("Kei", EnemyType.KEI_1, 0, 0, animator, enemyShot), Enemy("Kei2", EnemyType.KEI_2, 0, 0, animator, Shot("Swing", 0)) };
        inf.itemPrefabs = new[] { Item(Ammo.ItemType.AID, 30, 0, 0), Item(Ammo.ItemType.AMMO, 50, 0, 0), Item(Ammo.ItemType.BLUE_ORB, 10, 0, 0) };
        foreach (var prefab in inf.prefabs.Concat(inf.itemPrefabs)) Engine.Prefab(prefab);
    }

    /// <summary>
    /// from is split on commas, so one transition can leave several states. It is never null here,
    /// so no Any State transitions are built.
    /// </summary>
    static AnimatorTransition When(string from, string to, string parameter, Mode mode = Mode.If, float threshold = 0) =>
        new AnimatorTransition { from = from.Split(','), to = to, parameter = parameter, mode = mode, threshold = threshold };

    /// <summary>
    /// Transitions keep the order given. The stub Animator takes the first one whose condition
    /// holds, so in EnemyAnimator the order is the priority: Die is tested before Damage, and both
    /// before Fire. If-mode parameters are consumed when taken if they are triggers. Walk is used
    /// as a bool, with If and IfNot.
    /// </summary>
    static AnimatorLayer Layer(string name, string states, params AnimatorTransition[] transitions) => new AnimatorLayer
    {
        name = name,
        states = states.Split(',').Select(s => new AnimatorState { name = s }).ToList(),
        transitions = transitions.ToList(),
    };

    // 敵のアニメーターコントローラー（最初のステートが既定）
    public static AnimatorController EnemyAnimator() => new AnimatorController { layers = {
        Layer("Base Layer", "Stand,Walk,Attack,Damage,Dying,Dead,Nupu",
            When("Stand,Walk,Attack,Damage", "Dying", "Die"),
            When("Stand,Walk,Attack,Damage", "Damage", "Damage"),
            When("Stand,Walk", "Attack", "Fire"),
            When("Attack,Damage", "Stand", "Ended"),
            When("Dying", "Dead", "Ended"),
            When("Stand", "Walk", "Walk"),
            When("Walk", "Stand", "Walk", Mode.IfNot),
            When("Dead", "Nupu", "Nupu"),
            When("Nupu", "Dead", "Nupu", Mode.IfNot)),
        Layer("AttackMove", "NotRecog,Attack,Haikai,InPosition",
            When("NotRecog", "Attack", "Recog"),
            When("Attack", "InPosition", "Distance", Mode.Less, 10),
            When("InPosition", "Attack", "Distance", Mode.Greater, 12),
            When("Attack", "Haikai", "Distance", Mode.Greater, 30),
            When("Haikai", "Attack", "Distance", Mode.Less, 25)) } };

    static GameObject Shot(string name, int aliveTime)
    {
        // Each shot gets a 0.2-radius, 0.4-high controller and a billboard, and then becomes a
        // prefab, so it is no longer in the scene.
        var shot = Make(name);
        var script = shot.AddComponent<EnemyShot>();
        script.aliveTime = aliveTime;
        script.damage = 10;
        script.speed = 0.3f;
        var controller = shot.AddComponent<CharacterController>();
        controller.radius = 0.2f;
        controller.height = 0.4f;
        Billboard(shot);
        Engine.Prefab(shot);
        return shot;
    }

    static GameObject Enemy(string name, EnemyType type, float x, float z, AnimatorController animator, GameObject shot)
    {
        var enemy = Make(name, null, x, 1, z);
        enemy.tag = "Enemy";
        // A yaw of 180 turns the enemy to face -z, toward the player's start at z 0.
        enemy.transform.rotation = Quaternion.Euler(0, 180, 0);
        var control = enemy.AddComponent<EnemyController>();
        control.enemyType = type;
        control.m_nHP = 60;
        control.speed = 3;
        control.angleInSight = 60;
        control.recogDistance = 25;
        control.filePath = Resources.Load<TextAsset>("Enemy/SpriteList");
        control.attackDamage = 10;
        control.attackInterval = 2;
        control.shotInterval = 0.5f;
        control.shotPrefab = shot;
        control.diffAngle = 2;
        control.expAliveTime = 0.5f;
        enemy.AddComponent<CharacterController>();
        // A 1.2 × 2 × 1.2 trigger around the body, which the player can walk into.
        var touch = enemy.AddComponent<BoxCollider>();
        touch.isTrigger = true;
        touch.size = new Vector3(1.2f, 2, 1.2f);
        enemy.AddComponent<Animator>().controller = animator;
        // 96 entries: 8 directions × 6 states × 2 frames, matching stateLengths. All are null.
        Animated(enemy, 6, new Sprite[8 * 6 * 2]);
        return enemy;
    }

    // 8方向の絵を状態とコマで切り替える
    static FlatShooterSprite Animated(GameObject actor, int states, Sprite[] sprites)
    {
        var sprite = Billboard(actor);
        var holder = sprite.AddComponent<SpriteHolder>();
        holder.actorStates = states;
        holder.stateLengths = 2;
        holder.allSprites = sprites;
        var flat = sprite.AddComponent<FlatShooterSprite>();
        flat.actor = actor;
        flat.holder = sprite;
        // The SpriteEye comes from the Eye child that Billboard adds under the sprite.
        flat.spriteEye = sprite.GetComponentInChildren<SpriteEye>().gameObject;
        return flat;
    }

    static GameObject Item(Ammo.ItemType type, int amount, float x, float z)
    {
        var item = Make(type.ToString(), null, x, 1, z);
        item.tag = "Item";
        item.AddComponent<BoxCollider>().isTrigger = true;
        var ammo = item.AddComponent<Ammo>();
        ammo.itemType = type;
        ammo.ammount = amount;
        Billboard(item);
        return item;
    }

    // 常にプレイヤーを向く絵
    static GameObject Billboard(GameObject owner)
    {
        // Each billboard is a Sprite child with an Eye grandchild, and Animated relies on that
        // Eye.
        var sprite = Make("Sprite", owner.transform);
        sprite.AddComponent<SpriteRenderer>();
        sprite.AddComponent<Rotator>();
        Make("Eye", sprite.transform).AddComponent<SpriteEye>();
        return sprite;
    }
}
