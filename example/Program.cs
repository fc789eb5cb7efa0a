// Starts the game on the engine stand-in: loads the title, clicks its buttons and prints what a
// player would see.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Host;

static class Program
{
    static void Main()
    {
        // Scene builders must be registered before the first Engine.Load. The fixed seed keeps the
        // random outcomes, and so the printed output, the same on each run.
        Scenes.Register();
        UnityEngine.Random.InitState(1);
        // The parts share one engine and run in this order. Death plays whichever scene the Next
        // button in Stage loaded.
        Title();
        Stage();
        Death();
        Enemies();
        Boss();
        Endless();
    }

    // HUDと、いま見えているもの
    static void Show(string step)
    {
        // Lists the text of each of the three messages and the name and alpha of each of the two
        // screen effects. Each one appears only while its alpha is above 0.
        var shown = new[] { "FirstCommentText", "StageClearText", "GameOverText" }.Where(n => Alpha(n) > 0)
            .Select(n => GameObject.Find("/Canvas/" + n).GetComponent<Text>().text)
            .Concat(new[] { "DamageEffect", "ItemGetEffect" }.Where(n => Alpha(n) > 0).Select(n => n + " " + Alpha(n)));
        if (GameObject.Find("/Canvas/NextButton").GetComponent<CanvasGroup>().alpha > 0) shown = shown.Append("Next button");
        if (GameObject.Find("/Canvas/Pause").GetComponent<CanvasGroup>().alpha > 0) shown = shown.Append("Pause");
        // The step label is padded to 34 characters, HP and ammo to 3 and score to 6, so the rows
        // line up.
        Console.WriteLine($"  {step,-34} HP {Hud("HPText"),3}  Ammo {Hud("AmmoText"),3}  Score {Hud("ScoreText"),6}  "
            + $"Orbs {Hud("BlueOrbText")}  cursor {(Cursor.visible ? "shown" : "hidden")} {Cursor.lockState}  [{string.Join(", ", shown)}]");
    }

    static void Fire(int frames)
    {
        // Ammo and the count of played sounds are read before firing, so the printed figures are
        // differences.
        int effects = 0, ammo = int.Parse(Hud("AmmoText")), sounds = Player.GetComponent<AudioSource>().played.Count;
        for (int i = 0; i < frames; i++)
        {
            Frames(1, "Fire1");
            // Hit effects are counted each frame because a clone may be gone by the end. An effect
            // that lasts several frames is counted once per frame.
            effects += Count("HitEffect(Clone)");
        }
        // One frame without Fire1 releases the button before the state is shown.
        Frames(1);
        Show($"Fire1 held {frames} frames");
        Console.WriteLine($"    {ammo - int.Parse(Hud("AmmoText"))} shots, {effects} hit effects, "
            + $"{Player.GetComponent<AudioSource>().played.Count - sounds} sounds, gun UI Shot: {GameObject.Find("BukiUI").GetComponent<Animator>().GetBool("Shot")}");
    }

    static void Stage()
    {
        Console.WriteLine("== Stage \"test\" ==");
        Engine.Load("test");
        Frames(1);
        Show("start");
        Frames(90);
        Show("3 s later");
        Fire(30);
        ShotAtPlayer();
        Show("an enemy shot hits the player");
        // Escape is held for one frame only, so it reads as a single new press.
        Frames(1, "Escape");
        Show($"Escape: timeScale {Time.timeScale}");
        // Fire1 is held through the pause to show whether firing goes on while paused.
        Frames(30, "Fire1");
        Show("Fire1 held while paused");
        Frames(1, "Escape");
        Show($"Escape again: timeScale {Time.timeScale}");
        foreach (var item in new[] { "AID", "AMMO", "BLACK_ORB" })
        {
            Pick(item);
            Show("picked " + item);
        }
        Fire(1);
        // Scenes places two BLUE_ORB items, at x 3 and x 6.
        foreach (var orb in new[] { "1st", "2nd" })
        {
            Pick("BLUE_ORB");
            Show($"picked the {orb} BLUE_ORB");
        }
        ShotAtPlayer();
        Show("an enemy shot after the clear");
        // The click only asks for a scene. The load happens at the end of the following frame, so
        // Frames(1) runs before the scene name is read.
        GameObject.Find("/Canvas/NextButton").SendMessage("click");
        Frames(1);
        Console.WriteLine($"  Next button clicked -> scene \"{SceneManager.GetActiveScene().name}\"");
    }

    static void Death()
    {
        Console.WriteLine($"== Stage \"{SceneManager.GetActiveScene().name}\": falling off ==");
        Frames(90);
        // Puts the player far below the floor, whose top is at y 0.
        Player.transform.position = new Vector3(0, -25, 0);
        Frames(1);
        Show("fell below -20");
        Console.WriteLine($"    controller height {Player.GetComponent<CharacterController>().height}, "
            + $"canControl {Player.GetComponent<CharacterMotor>().canControl}, MouseLook enabled {Player.GetComponent<MouseLook>().enabled}");
        // Pressed at once, before the 2 s afterDeadTime that Scenes sets.
        Frames(1, "Fire1");
        Console.WriteLine($"  Fire1 at once -> scene \"{SceneManager.GetActiveScene().name}\", still dead: {!Player.GetComponent<PlayerControl>().alive}");
        // 60 frames are 2 s, matching afterDeadTime. The requested load happens at the end of the
        // frame in which Fire1 is pressed, and the empty frame after it lets the new scene's
        // scripts start.
        Frames(60);
        Frames(1, "Fire1");
        Frames(1);
        Console.WriteLine($"  Fire1 after 2 s -> scene \"{SceneManager.GetActiveScene().name}\" loaded again");
        Show("start");
    }

    // ボタンを押して、読み込まれたシーンを表示する
    static void Click(string button, string method)
    {
        // Each button gets a fresh Title. The frame before SendMessage runs the scripts' Start,
        // and the frame after it carries out any LoadScene.
        Engine.Load("Title");
        Frames(1);
        GameObject.Find(button).SendMessage(method);
        Frames(1);
        Console.WriteLine($"  {button} {method}() -> scene \"{SceneManager.GetActiveScene().name}\"");
    }

    static void Title()
    {
        Console.WriteLine("== Title ==");
        Engine.Load("Title");
        // The cursor is hidden and locked first, to show what the title scene does to it in its
        // first frame.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        Frames(1);
        Console.WriteLine($"  cursor visible {Cursor.visible}, lock {Cursor.lockState}");
        foreach (var m in new[] { "OnClick", "inf", "fun" }) Click("/Canvas/TitleMenu", m);
        foreach (var m in new[] { "OnClick", "second", "third", "toTitle" }) Click("/Canvas/StageSelect", m);
        foreach (var m in new[] { "title", "retry" }) Click("/Canvas/GameOverMenu", m);
        // Engine.Load spares root objects flagged as kept, so a SystemData from an earlier Title
        // load can outlive reloads. The count shows how many are now in the scene.
        Frames(1);
        Console.WriteLine($"  SystemData after {SceneManager.GetActiveScene().name} loaded again: "
            + $"{Engine.objects.Count(o => o.GetComponent<SystemData>())} in the scene, the first one kept");
        GameObject.Find("/Canvas/TitleMenu").SendMessage("quit");
        Console.WriteLine($"  TitleMenu quit() -> application quitting: {Application.quitRequested}");
    }

    static string State(GameObject enemy, string layer, string states)
    {
        // Layer index 0 is Base Layer, and any other name reads layer 1, AttackMove. Each
        // candidate is hashed as "layer.state", for example "Base Layer.Walk", and compared with
        // the current hash. First throws if none matches.
        int hash = enemy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(layer == "Base Layer" ? 0 : 1).fullPathHash;
        return states.Split(',').First(s => Animator.StringToHash(layer + "." + s) == hash);
    }

    // 敵の様子を1秒ごとに表示する
    static void Watch(string name, int seconds, params string[] held)
    {
        for (int i = 0; i < seconds; i++)
        {
            Frames(30, held);
            var enemy = GameObject.Find("/" + name);
            var control = enemy.GetComponent<EnemyController>();
            // One row per second of play. The sprite may be null because Scenes fills enemy sprite
            // arrays with empty entries, hence the ?. operator.
            Console.WriteLine($"    {name} at {enemy.transform.position} HP {control.m_nHP,3} recog {control.recog,-5} "
                + $"{State(enemy, "Base Layer", "Stand,Walk,Attack,Damage,Dying,Dead,Nupu"),-6} / {State(enemy, "AttackMove", "NotRecog,Attack,Haikai,InPosition"),-10} "
                + $"sprite {enemy.GetComponentInChildren<SpriteRenderer>().sprite?.name}  shots flying {Count("EnemyShot(Clone)")}  "
                + $"player HP {Hud("HPText")} score {Hud("ScoreText")}");
        }
    }

    static void FaceAndShoot(string name, int seconds)
    {
        // Turns the player toward the enemy so that Fire1 aims at it.
        Player.transform.LookAt(GameObject.Find("/" + name).transform.position);
        Console.WriteLine($"  the player turns to {name} and holds Fire1");
        Watch(name, seconds, "Fire1");
        Console.WriteLine($"    sounds: {string.Join(" ", Player.GetComponent<AudioSource>().played.TakeLast(4).Select(c => c.name))}");
    }

    static void Enemies()
    {
        Console.WriteLine("== Stage \"test\": enemies ==");
        Engine.Load("test");
        Frames(1);
        // Kei stands at (-12, 1, 30), so this puts the player 18 units in front of it, inside its
        // recogDistance of 25.
        Player.transform.position = new Vector3(-12, 1, 12);
        Console.WriteLine("  the player walks up to Kei (KEI_1, a shooter) at 18");
        Watch("Kei", 4);
        FaceAndShoot("Kei", 2);
        Watch("Kei", 1);
        // Standing at Kei's position puts the player inside Kei's 1.2 by 2 by 1.2 trigger box.
        Player.transform.position = GameObject.Find("/Kei").transform.position;
        Console.WriteLine("  the player walks into Kei's body");
        Watch("Kei", 2);
        Console.WriteLine($"    gun UI Nupu: {GameObject.Find("BukiUI").GetComponent<Animator>().GetBool("Nupu")}");
        Player.transform.position = new Vector3(0, 1, 0);
        Frames(1);
        Console.WriteLine($"  the player steps out: gun UI Nupu {GameObject.Find("BukiUI").GetComponent<Animator>().GetBool("Nupu")}");
        // Kei2 stands at (12, 1, 30), again 18 units away.
        Player.transform.position = new Vector3(12, 1, 12);
        Console.WriteLine("  the player walks up to Kei2 (KEI_2, melee)");
        Watch("Kei2", 6);
    }

    static void Boss()
    {
        Console.WriteLine("== Stage \"LastBattle\": the boss ED ==");
        Engine.Load("LastBattle");
        Frames(1);
        Show("start");
        foreach (var orb in new[] { "1st", "2nd" })
        {
            Pick("BLUE_ORB");
            Show($"picked the {orb} BLUE_ORB");
        }
        // ED stands at (0, 1, 40), 20 units ahead, with 200 HP.
        Player.transform.position = new Vector3(0, 1, 20);
        FaceAndShoot("ED", 3);
        Show("ED defeated");
        // A set gathers explosion objects over 60 frames. An explosion that lasts several frames
        // counts once, and one that is gone before the end still counts.
        var explosions = new System.Collections.Generic.HashSet<GameObject>();
        for (int i = 0; i < 60; i++)
        {
            Frames(1);
            explosions.UnionWith(Engine.objects.Where(o => o.name == "Explosion(Clone)"));
        }
        Console.WriteLine($"    the dead ED's explosions in 2 s: {explosions.Count}, {Count("Explosion(Clone)")} still burning");
    }

    static void Endless()
    {
        Console.WriteLine("== Endless mode \"Inf\" ==");
        Engine.Load("Inf");
        for (int i = 0; i < 4; i++)
        {
            // 75 frames are 2.5 s, hence the printed times 2.5, 5, 7.5 and 10.
            Frames(75);
            // The "(Clone)" suffix leaves out the Kei, Kei2 and items that the stage itself
            // places.
            Console.WriteLine($"  {2.5f * (i + 1)} s: enemies {Engine.objects.Count(o => o.name.StartsWith("Kei") && o.name.EndsWith("(Clone)"))} "
                + $"items {Engine.objects.Count(o => o.tag == "Item" && o.name.EndsWith("(Clone)"))} spawned, player HP {Hud("HPText")}");
        }
    }
}
