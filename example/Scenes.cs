// The game's scenes, built in code as Unity would load them from its scene files (which are not
// part of this repository). The example program and the tests both play these.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using StageType = StageInfo.StageType;
using NextType = ClearNext.NextType;

public static class Scenes
{
    // 最後に組み立てたステージの敵の弾（プレハブ）
    public static GameObject enemyShot;

    public static void Register()
    {
        Engine.scenes["Title"] = Title;
        Engine.scenes["test"] = () => Stage(StageType.STAGE_1, NextType.GROUND);
        Engine.scenes["SecondScene"] = Engine.scenes["Office1"] = () => Stage(StageType.STAGE_2, NextType.OFFICE);
        Engine.scenes["ThirdScene"] = Engine.scenes["sci"] = () => Stage(StageType.STAGE_3, NextType.SCI);
        Engine.scenes["LastBattle"] = () => Stage(StageType.LAST_BATTLE, NextType.LAST_BATTLE);
        Engine.scenes["Sample"] = () => Stage(StageType.SAMPLE, NextType.SAMPLE);
        Engine.scenes["Fun"] = () => Stage(StageType.FUN, NextType.FUN);
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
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

    // ステージ：プレイヤー、UI、床、アイテム。敵の弾とヒットエフェクトはプレハブ
    public static void Stage(StageType type, NextType next)
    {
        var stageInfo = Make("StageInfo");
        stageInfo.AddComponent<StageInfo>().stageType = type;
        stageInfo.AddComponent<Pausable>();

        var hitEffect = Make("HitEffect");
        hitEffect.AddComponent<Effect>();
        hitEffect.AddComponent<Animator>().controller = new AnimatorController { layers = { new AnimatorLayer {
            name = "Base Layer", states = { new AnimatorState { name = "Hit", animationEvent = "quit", behaviours = { new EffectEnd() } } } } } };
        Engine.Prefab(hitEffect);

        var player = Make("Player", null, 0, 1, 0);
        player.tag = "Player";
        player.AddComponent<CharacterController>();
        player.AddComponent<CharacterMotor>();
        player.AddComponent<MouseLook>();
        var source = player.AddComponent<AudioSource>();
        var sound = player.AddComponent<SoundManager>();
        sound.clips = new List<AudioClip>();
        sound.seList = Resources.Load<TextAsset>("SEList");
        sound.seSource = sound.musicSource = source;
        player.AddComponent<HPLPowerUpMgr>().aliveTime = 10;
        var control = player.AddComponent<PlayerControl>();
        control.hitEffectPrefab = hitEffect;
        control.maxDistance = 50;
        control.hpMax = 100;
        control.blackShotInterval = 0.2f;
        control.soundManager = sound;
        control.afterDeadTime = 2;
        var camera = Make("Camera", player.transform, 0, 0.6f, 0);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        var canvas = Make("Canvas").transform;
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
        foreach (var name in new[] { "HPText", "AmmoText", "ScoreText", "BlueOrbText" }) Make(name, ui).AddComponent<Text>();
        var face = Make("Face", ui);
        face.AddComponent<FaceManager>().anim = face.AddComponent<Animator>();

        var buki = Make("BukiUI");
        buki.AddComponent<Animator>();
        buki.AddComponent<GunUI>().soundManager = sound;

        var floor = Make("Floor").AddComponent<BoxCollider>();
        floor.center = new Vector3(0, -0.5f, 0);
        floor.size = new Vector3(200, 1, 200);

        Item(Ammo.ItemType.AID, 30, -6, -6);
        Item(Ammo.ItemType.AMMO, 50, -3, -6);
        Item(Ammo.ItemType.BLACK_ORB, 20, 0, -6);
        Item(Ammo.ItemType.BLUE_ORB, 10, 3, -6);
        Item(Ammo.ItemType.BLUE_ORB, 10, 6, -6);

        var shot = Make("EnemyShot");
        shot.tag = "EnemyShot";
        var shotScript = shot.AddComponent<EnemyShot>();
        shotScript.aliveTime = 5;
        shotScript.damage = 10;
        shotScript.speed = 0.3f;
        var shotController = shot.AddComponent<CharacterController>();
        shotController.radius = 0.2f;
        shotController.height = 0.4f;
        var shotTrigger = shot.AddComponent<BoxCollider>();
        shotTrigger.isTrigger = true;
        shotTrigger.size = new Vector3(0.4f, 0.4f, 0.4f);
        Billboard(shot);
        Engine.Prefab(enemyShot = shot);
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
        var sprite = Make("Sprite", owner.transform);
        sprite.AddComponent<SpriteRenderer>();
        sprite.AddComponent<Rotator>();
        Make("Eye", sprite.transform).AddComponent<SpriteEye>();
        return sprite;
    }
}
