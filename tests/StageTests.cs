/*
 * Checks one stage's rules through the Play harness: the HUD at start, firing, ammo, items, the
 * power-up, clearing, damage, death, falls, enemy shots, pausing and sounds. Each test reads HUD
 * text, CanvasGroup and alpha values, the recorded AudioSource clips and clone counts. Item and
 * damage effects are checked by the exact score and HP changes they cause.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StageTests : Play
{
    static CanvasGroup Group(string name) => GameObject.Find("/Canvas/" + name).GetComponent<CanvasGroup>();
    static List<AudioClip> Played => Player.GetComponent<AudioSource>().played;
    static int HitEffects => Count("HitEffect(Clone)");

    [Fact]
    public void StageStartsWithTheHudAndTheFirstCommentForThreeSeconds()
    {
        Load("test");
        // The stage starts with 100 HP, 100 ammo, no score and two blue orbs to collect.
        Assert.Equal(new[] { "100", "100", "0", "0/2" }, new[] { "HPText", "AmmoText", "ScoreText", "BlueOrbText" }.Select(Hud));
        Assert.Equal(new[] { 1f, 0f, 0f }, new[] { "FirstCommentText", "StageClearText", "GameOverText" }.Select(Alpha));
        Assert.Equal(0, Group("NextButton").alpha);
        Assert.False(Group("NextButton").interactable);
        Assert.Equal((false, CursorLockMode.Locked), (Cursor.visible, Cursor.lockState));
        Assert.Equal(100, GameObject.Find("/Canvas/UIImage/Face").GetComponent<Animator>().GetFloat("HP"));
        // The first comment stays fully shown at 87 frames and is hidden by 93.
        Seconds(2.9f);
        Assert.Equal(1, Alpha("FirstCommentText"));
        Seconds(0.2f);
        Assert.Equal(0, Alpha("FirstCommentText"));
    }

    [Fact]
    public void FireShootsThroughTheScreenCentreWithASoundAndAHitEffect()
    {
        Load("test");
        Frames(1, "Fire1");
        Assert.Equal("99", Hud("AmmoText"));
        Assert.True(Gun.GetBool("Shot"));
        Assert.Matches("^SE/gun_[012]$", Assert.Single(Played).name);
        // The ray goes straight ahead from the player's eye height and hits at z 50.
        Assert.Equal(new Vector3(0, 1.6f, 50), GameObject.Find("HitEffect(Clone)").transform.position);
        // The effect's first state behaviour exists while the clone does, and counts as destroyed
        // one frame later along with it.
        var effectEnd = Control.hitEffectPrefab.GetComponent<Animator>().controller.layers[0].states[0].behaviours[0];
        Assert.True(effectEnd);
        Frames(1);
        Assert.Null(GameObject.Find("HitEffect(Clone)"));
        Assert.False(effectEnd);
    }

    [Fact]
    public void HeldFireShootsOnceAShotIntervalUntilTheAmmoRunsOut()
    {
        Load("test");
        // Thirty held frames fire 8 shots (100 to 92). Fourteen more seconds empty the ammo, after
        // which Fire1 makes no sound and no hit effect.
        Frames(30, "Fire1");
        Assert.Equal("92", Hud("AmmoText"));
        Seconds(14, "Fire1");
        Assert.Equal("0", Hud("AmmoText"));
        int sounds = Played.Count;
        Frames(10, "Fire1");
        Assert.Equal(sounds, Played.Count);
        Assert.Equal(0, HitEffects);
    }

    [Fact]
    public void ItemsHealArmScoreAndFlashThenVanish()
    {
        Load("test");
        ShotAtPlayer(50);
        Pick("AID");
        // After a hit taken with ShotAtPlayer(50), AID brings HP to 80 and adds 1000 points.
        Assert.Equal(("80", "1000"), (Hud("HPText"), Hud("ScoreText")));
        Assert.Equal("SE/item_get", Played.Last().name);
        Assert.Equal(0.5f, Alpha("ItemGetEffect"));
        Assert.Null(GameObject.Find("/AID"));
        Pick("AMMO");
        // The traced increments are: AMMO gives +50 ammo and +500 points, BLUE_ORB gives +10 HP
        // and +11000 points, and BLACK_ORB gives +20 ammo, +8500 points and turns the power-up on.
        Assert.Equal(("150", "1500"), (Hud("AmmoText"), Hud("ScoreText")));
        Pick("BLUE_ORB");
        Assert.Equal(("1/2", "90", "12500"), (Hud("BlueOrbText"), Hud("HPText"), Hud("ScoreText")));
        Pick("BLACK_ORB");
        Assert.Equal(("170", "21000"), (Hud("AmmoText"), Hud("ScoreText")));
        Assert.True(Player.GetComponent<HPLPowerUpMgr>().enable);
    }

    [Fact]
    public void HealingStopsAtHpMax()
    {
        Load("test");
        ShotAtPlayer();
        Pick("AID");
        Assert.Equal("100", Hud("HPText"));
    }

    [Fact]
    public void PowerUpFiresThreeRaysForOneAmmoUntilItEnds()
    {
        Load("test");
        Pick("BLACK_ORB");
        Frames(1, "Fire1");
        // BLACK_ORB raises ammo to 120, and one shot costs just one ammo while producing three hit
        // effects.
        Assert.Equal(("119", 3), (Hud("AmmoText"), HitEffects));
        Assert.True(Gun.GetBool("Black"));
        // Ten seconds later the power-up and the gun's Black flag are both off.
        Seconds(10);
        Assert.False(Player.GetComponent<HPLPowerUpMgr>().enable);
        Assert.False(Gun.GetBool("Black"));
    }

    [Fact]
    public void LastBlueOrbClearsTheStageAndStopsDamage()
    {
        Load("test");
        Pick("BLUE_ORB");
        Assert.Equal(0, Alpha("StageClearText"));
        Pick("BLUE_ORB");
        // The second of two orbs shows the clear text, makes the next button visible and
        // clickable, and frees the cursor.
        Assert.Equal((1f, 1f, true), (Alpha("StageClearText"), Group("NextButton").alpha, Group("NextButton").interactable));
        Assert.Equal((true, CursorLockMode.None), (Cursor.visible, Cursor.lockState));
        // After the clear, a shot leaves HP at 100.
        ShotAtPlayer();
        Assert.Equal("100", Hud("HPText"));
        Click("/Canvas/NextButton", "click");
        Assert.Equal("SecondScene", Scene);
    }

    [Fact]
    public void EnemyShotHurtsThePlayerAndDeathEndsControl()
    {
        Load("test");
        Pick("AMMO");
        ShotAtPlayer();
        // A hit costs 10 HP and 100 points, so picking AMMO first keeps the score from going below
        // zero.
        Assert.Equal(("90", "400"), (Hud("HPText"), Hud("ScoreText")));
        Assert.Equal("SE/player_damage", Played.Last().name);
        Assert.Equal(0.5f, Alpha("DamageEffect"));
        Assert.Equal(90, GameObject.Find("/Canvas/UIImage/Face").GetComponent<Animator>().GetFloat("HP"));
        Assert.Null(GameObject.Find("EnemyShot(Clone)"));
        Seconds(1);
        Assert.Equal(0, Alpha("DamageEffect"));

        // Any trigger collider tagged EnemyShot at the player's position hurts, here by 5 HP (90
        // to 85).
        var stone = new GameObject("Stone") { tag = "EnemyShot" };
        stone.transform.localPosition = Player.transform.position;
        stone.AddComponent<BoxCollider>().isTrigger = true;
        Frames(1);
        Assert.Equal("85", Hud("HPText"));
        Object.Destroy(stone);
        ShotAtPlayer(200);
        Assert.False(Control.alive);
        // Death zeroes HP and score, shows the game over text, shrinks the controller, and stops
        // both movement and mouse look.
        Assert.Equal(("0", "0", 1f), (Hud("HPText"), Hud("ScoreText"), Alpha("GameOverText")));
        Assert.Equal(0.1f, Player.GetComponent<CharacterController>().height);
        Assert.False(Player.GetComponent<CharacterMotor>().canControl);
        Assert.False(Player.GetComponent<MouseLook>().enabled);
        Assert.True(Cursor.visible);
        Frames(1, "Fire1");
        // Fire1 right after death does not reload. The fall test below waits two seconds first.
        Assert.Equal("test", Scene);
    }

    [Theory]
    [InlineData("test", "FirstTalk")]
    [InlineData("Office1", "SecondScene")]
    [InlineData("sci", "ThirdScene")]
    [InlineData("LastBattle", "LastBattle")]
    [InlineData("Sample", "Sample")]
    [InlineData("Fun", "Title")]
    public void AfterAFallFire1ReloadsByStageType(string stage, string reloaded)
    {
        Load(stage);
        // y -21 counts as a fall. The game over text appears within one frame.
        Player.transform.position = new Vector3(0, -21, 0);
        Frames(1);
        Assert.Equal(1, Alpha("GameOverText"));
        Seconds(2);
        Frames(1, "Fire1");
        // The reload happens a frame after Fire1, as with clicks.
        Frames(1);
        Assert.Equal(reloaded, Scene);
    }

    [Fact]
    public void EnemyShotFliesUntilItsTimeEndsAndIgnoresOtherShots()
    {
        Load("test");
        var shot = Shoot(new Vector3(20, 1, 20), new Vector3(0.1f, 0, 0));
        var twin = Shoot(new Vector3(20, 1, 20), new Vector3(0.1f, 0, 0));
        Frames(10);
        // At 0.1 units a frame, ten frames move the shot exactly one unit in x. Two shots sharing
        // one spot both survive.
        Assert.Equal(new Vector3(21, 1, 20), shot.transform.position);
        Assert.True(shot && twin);
        Seconds(5);
        Assert.False(shot || twin);
    }

    [Fact]
    public void EscapePausesAndResumes()
    {
        Load("test");
        Frames(1, "Escape");
        // Escape stops time and shows the pause group, which is interactable, with the cursor
        // freed.
        Assert.Equal((0f, 1f, true), (Time.timeScale, Group("Pause").alpha, Group("Pause").interactable));
        Assert.Equal((true, CursorLockMode.None), (Cursor.visible, Cursor.lockState));
        Frames(30, "Fire1");
        // Thirty paused frames with Fire1 held spend no ammo.
        Assert.Equal("100", Hud("AmmoText"));
        // A frame without Escape separates the two presses.
        Frames(1);
        Frames(1, "Escape");
        Assert.Equal((1f, 0f, false), (Time.timeScale, Group("Pause").alpha, Group("Pause").interactable));
        Assert.Equal((false, CursorLockMode.Locked), (Cursor.visible, Cursor.lockState));
    }

    [Fact]
    public void SoundsComeFromTheSeListAndTheLastBattlePlaysItsMusic()
    {
        Load("LastBattle");
        // Loading LastBattle plays exactly one clip, its music.
        Assert.Equal("Music/05.upside down", Assert.Single(Played).name);
        var sound = Player.GetComponent<SoundManager>();
        Assert.Equal(25, sound.clips.Count);
        Assert.All(sound.clips, Assert.NotNull);
        sound.play(25);
        // The SE list holds 25 clips, so 25 and -1 fall outside indices 0 to 24 and play nothing.
        sound.play(-1);
        Assert.Single(Played);
        sound.play(22);
        GameObject.Find("/BukiUI").GetComponent<GunUI>().playKutyu();
        Assert.Equal("SE/player_damage", Played[1].name);
        Assert.Matches("^SE/gun_[012]$", Played[2].name);
    }
}
