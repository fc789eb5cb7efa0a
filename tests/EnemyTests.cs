/*
 * Checks enemy behaviour by driving whole scenes through the Play harness: each test loads a
 * scene, moves the player, holds Fire1 or calls damage directly, advances frames, then reads enemy
 * fields, Animator states, sprite names, HUD text and spawned clones. The helpers look up root
 * objects by name and read their components at the moment they are called, so values taken in one
 * frame are stale after the next. Positions come in two kinds. Fixed checks are exact, while
 * walking and spawning are checked against ranges.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : Play
{
    /// <summary>
    /// The leading slash limits the search to root objects, so a child with the same name is never
    /// found instead.
    /// </summary>
    static GameObject Find(string name) => GameObject.Find("/" + name);
    static EnemyController Enemy(string name) => Find(name).GetComponent<EnemyController>();
    static FlatShooterSprite Sprite(string name) => Find(name).GetComponentInChildren<FlatShooterSprite>();
    /// <summary>
    /// Resources.Load names each asset after its path under Resources, so this returns a path such
    /// as the one checked at the start of the first test.
    /// </summary>
    static string Shown(string name) => Find(name).GetComponentInChildren<SpriteRenderer>().sprite.name;
    /// <summary>
    /// Computed afresh on each read by scanning Engine.objects, so a count taken before a frame
    /// does not include shots fired during it.
    /// </summary>
    static List<EnemyShot> Shots => Engine.objects.Where(o => o.name == "EnemyShot(Clone)").Select(o => o.GetComponent<EnemyShot>()).ToList();

    /// <summary>
    /// Compares full path hashes on layer 0, so callers pass the bare state name and the "Base
    /// Layer." prefix is added here.
    /// </summary>
    static bool In(string name, string state) =>
        Find(name).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).fullPathHash == Animator.StringToHash("Base Layer." + state);

    [Fact]
    public void ShooterSeesTheNearPlayerChasesAndShoots()
    {
        Load("test");
        Assert.Equal("Enemy/d7s5f1", Find("Kei").GetComponentInChildren<SpriteHolder>().allSprites[95].name);
        // One second with the player far away must not set recog, and Kei must still stand at its
        // start, z 30.
        Seconds(1);
        Assert.False(Enemy("Kei").recog);
        Assert.Equal(30, Find("Kei").transform.position.z);
        // Moving the player to (-12, 1, 12) is enough for recognition within one frame.
        Player.transform.position = new Vector3(-12, 1, 12);
        Frames(1);
        Assert.True(Enemy("Kei").recog);
        Seconds(1);
        Assert.True(In("Kei", "Walk"));
        // Walking toward the player lowers z from 30 to between 26 and 28 after one second, and to
        // 21 or 22 three seconds later.
        Assert.InRange(Find("Kei").transform.position.z, 26, 28);
        Seconds(3);
        Assert.InRange(Find("Kei").transform.position.z, 21, 22);
        // Either a live shot or a lowered HP counts, because a shot that has already hit is gone
        // from the scene.
        Assert.True(Shots.Count > 0 || Hud("HPText") != "100");
    }

    [Fact]
    public void RecognitionNeedsDistanceSightAndTheLine()
    {
        Load("test");
        // Each of the first three positions must fail to trigger recog on its own. The fourth is
        // the recognising spot from the first test, but with the player on layer 8, so the layer
        // alone blocks it.
        foreach (var (x, z, layer) in new[] { (-12f, 4f, 0), (-32f, 30f, 0), (-12f, 40f, 0), (-12f, 12f, 8) })
        {
            Player.transform.position = new Vector3(x, 1, z);
            Player.layer = layer;
            Frames(2);
            Assert.False(Enemy("Kei").recog);
        }
        // Back on layer 0 at the last position, (-12, 12), one frame is enough, so the layer was
        // the only thing blocking.
        Player.layer = 0;
        Frames(1);
        Assert.True(Enemy("Kei").recog);
        // Damage sets recog at once, with no frame run and wherever the player stands.
        Enemy("Kei2").damage(1);
        Assert.True(Enemy("Kei2").recog);
    }

    [Fact]
    public void MeleeEnemyHitsOnTouchEveryAttackIntervalAndNeverShoots()
    {
        Load("test");
        // Touching the melee enemy costs 10 HP within two frames. No second hit comes after 57
        // more frames (1.9 s), but one does by 63 (2.1 s), which brackets the attack interval.
        Player.transform.position = new Vector3(12, 1, 29);
        Frames(2);
        Assert.Equal("90", Hud("HPText"));
        Seconds(1.9f);
        Assert.Equal("90", Hud("HPText"));
        Seconds(0.2f);
        Assert.Equal("80", Hud("HPText"));
        Assert.Empty(Shots);
    }

    [Fact]
    public void ShotEnemyIsHurtThenDiesForScoreAndItsBodyGivesNupu()
    {
        Load("test");
        Player.transform.LookAt(Find("Kei").transform.position);
        // One shot takes Kei to 40 HP and makes it recognise the player.
        Frames(1, "Fire1");
        Assert.Equal((40, true), (Enemy("Kei").m_nHP, Enemy("Kei").recog));
        // The damage sound is not the last clip of that frame, so the test reads the one before
        // last.
        Assert.Matches("^SE/kei_damage_[012]$", Player.GetComponent<AudioSource>().played[^2].name);
        Frames(1);
        Assert.True(In("Kei", "Damage"));
        Frames(8, "Fire1");
        // Killing Kei adds 8000 to the score and zeroes its controller radius. The body also ends
        // up beyond its start at z 30.
        Assert.Equal(("8000", 0f), (Hud("ScoreText"), Find("Kei").GetComponent<CharacterController>().radius));
        Assert.Matches("^SE/kei_dead_[012]$", Player.GetComponent<AudioSource>().played[^2].name);
        Assert.True(Find("Kei").transform.position.z > 30);
        Seconds(2);
        Assert.True(In("Kei", "Dead"));

        Player.transform.position = Find("Kei").transform.position;
        // Snapshot of the clip count, so Skip below only counts sounds played while the player
        // stands on the body.
        int sounds = Player.GetComponent<AudioSource>().played.Count;
        Frames(1);
        Assert.True(Gun.GetBool("Nupu"));
        // Standing on the body sets the gun's Nupu flag and adds exactly 1 point, from 8000 to
        // 8001.
        Assert.Equal(8001, Control.score);
        Seconds(2);
        Assert.True(In("Kei", "Nupu"));
        Assert.Equal(2, Player.GetComponent<AudioSource>().played.Skip(sounds).Count(c => c.name.StartsWith("SE/kei_damage")));
        Player.transform.position = new Vector3(0, 1, 0);
        // Leaving the body clears Nupu again within one frame.
        Frames(1);
        Assert.False(Gun.GetBool("Nupu"));
    }

    [Fact]
    public void BossFiresTwoSpreadShotsAndItsDefeatGivesTheLastOrbAndExplosions()
    {
        Load("LastBattle");
        Assert.Equal("0/3", Hud("BlueOrbText"));
        // Two orbs are picked up so that the boss's orb is the third of three.
        Pick("BLUE_ORB");
        Pick("BLUE_ORB");
        Player.transform.position = new Vector3(0, 1, 30);
        // Waits up to 300 frames (10 s) for the first volley, then expects exactly two shots.
        for (int i = 0; i < 300 && Shots.Count == 0; i++) Frames(1);
        Assert.Equal(2, Shots.Count);
        // A negative product of the x velocities means the two shots spread to opposite sides.
        Assert.True(Shots[0].velocity.x * Shots[1].velocity.x < 0);

        // 200 damage kills the boss in the same call. The orb count reaches 3/3 and the score
        // 140000 before any frame runs.
        Enemy("ED").damage(200);
        Assert.Equal(("3/3", "140000"), (Hud("BlueOrbText"), Hud("ScoreText")));
        Frames(1);
        Assert.False(In("ED", "Damage"));
        // Explosions are collected over 60 frames into a set, because earlier ones may already be
        // destroyed when later ones appear.
        var explosions = new HashSet<GameObject>();
        for (int i = 0; i < 60; i++)
        {
            Frames(1);
            explosions.UnionWith(Engine.objects.Where(o => o.name == "Explosion(Clone)"));
        }
        Assert.True(explosions.Count >= 2);
        // Filtering with Object's bool conversion skips explosions that are already destroyed.
        var last = explosions.Last(e => e);
        while (!last.GetComponentInChildren<FlatShooterSprite>().m_bIsEndLoop) Frames(1);
        // One frame after the end-loop flag, the explosion is destroyed.
        Frames(1);
        Assert.False(last);
    }

    [Fact]
    public void SpriteShowsOneOfEightDirectionsAndAdvancesFrames()
    {
        Load("test");
        for (int k = 0; k < 8; k++)
        {
            // Places the player 27 units from Kei at yaw 180 + 45k. The expected direction index
            // is (8 - k) % 8, so k = 0 gives d0, k = 1 gives d7 and k = 3 gives d5.
            Player.transform.position = Find("Kei").transform.position + Quaternion.Euler(0, 180 + 45 * k, 0) * new Vector3(0, 0, 27);
            Frames(2);
            Assert.StartsWith($"Enemy/d{(8 - k) % 8}s0", Shown("Kei"));
        }
        // The backup sprite gets the same actor, holder and eye while the main one is disabled,
        // and must pick the same d6 at yaw 270, the k = 2 case.
        var older = Sprite("Kei").gameObject.AddComponent<FlatShooterSpriteBackup>();
        (older.actor, older.holder, older.spriteEye) = (Sprite("Kei").actor, Sprite("Kei").holder, Sprite("Kei").spriteEye);
        Sprite("Kei").enabled = false;
        Player.transform.position = Find("Kei").transform.position + Quaternion.Euler(0, 270, 0) * new Vector3(0, 0, 27);
        Frames(2);
        Assert.StartsWith("Enemy/d6s0", Shown("Kei"));
        Object.Destroy(older);
        Sprite("Kei").enabled = true;
        // With the controller disabled the state stays fixed, and 30 looping frames show exactly
        // two distinct sprites.
        Enemy("Kei").enabled = false;
        var frames = new HashSet<string>();
        for (int i = 0; i < 30; i++)
        {
            Frames(1);
            frames.Add(Shown("Kei"));
        }
        Assert.Equal(2, frames.Count);
        // Without looping, the animation finishes on f1 within a second and still shows f1 half a
        // second later.
        Sprite("Kei").looped = false;
        Seconds(1);
        Assert.True(Sprite("Kei").m_bIsFinishAnimation);
        Assert.EndsWith("f1", Shown("Kei"));
        Seconds(0.5f);
        Assert.EndsWith("f1", Shown("Kei"));
        // A bare effect with one state, one length and eight copies of a sprite, drawn all around,
        // shows that sprite after one frame.
        var effect = new GameObject("Effect");
        var shown = effect.AddComponent<SpriteRenderer>();
        var holder = effect.AddComponent<SpriteHolder>();
        (holder.actorStates, holder.stateLengths, holder.allSprites) = (1, 1, Enumerable.Repeat(Resources.Load<Sprite>("Effect/explosion"), 8).ToArray());
        effect.AddComponent<FlatShooterSprite>().allAround = true;
        Frames(1);
        Assert.Equal("Effect/explosion", shown.sprite.name);
    }

    [Fact]
    public void VelocityCheckerShowsStandingOrMoving()
    {
        Load("test");
        var walker = new GameObject("Walker");
        walker.transform.localPosition = new Vector3(50, 5, 50);
        var controller = walker.AddComponent<CharacterController>();
        var checker = walker.AddComponent<VelocityChecker>();
        // Four sprites, all disabled, so the test reads only the state the checker writes into
        // them.
        checker.sprites = Enumerable.Range(0, 4).Select(_ => new GameObject("Sprite").AddComponent<FlatShooterSprite>()).ToArray();
        foreach (var sprite in checker.sprites) sprite.enabled = false;
        Frames(1);
        Assert.All(checker.sprites, s => Assert.Equal(0, s.state));
        // A still controller gives state 0, and one Move of 0.1 in x gives state 1 on the next
        // frame.
        controller.Move(new Vector3(0.1f, 0, 0));
        Frames(1);
        Assert.All(checker.sprites, s => Assert.Equal(1, s.state));
    }

    [Fact]
    public void EnemiesStandStillOnAFunStage()
    {
        Load("Fun");
        // The spot that triggers recognition on test is used here, yet on Fun Kei stays exactly at
        // its start and fires nothing for three seconds.
        Player.transform.position = new Vector3(-12, 1, 12);
        Seconds(3);
        Assert.Equal(new Vector3(-12, 1, 30), Find("Kei").transform.position);
        Assert.Empty(Shots);
    }

    [Fact]
    public void EndlessModeSpawnsItemsNearAndEnemiesFarThatSeekThePlayer()
    {
        Load("Inf");
        Seconds(2.1f);
        // Single also proves that exactly one item clone exists after 2.1 s. Distances are
        // measured on the ground plane, with y zeroed.
        var item = Engine.objects.Single(o => o.tag == "Item" && o.name.EndsWith("(Clone)")).transform.position;
        Assert.Equal(1, item.y);
        Assert.InRange(new Vector3(item.x, 0, item.z).magnitude, 10, 15);
        Seconds(1);
        var enemy = Engine.objects.Single(o => o.tag == "Enemy" && o.name.EndsWith("(Clone)"));
        Assert.InRange(new Vector3(enemy.transform.position.x, 0, enemy.transform.position.z).magnitude, 30, 40);
        // The spawned enemy faces the player to within 1 degree and recognises them on the next
        // frame.
        Assert.True(Vector3.Angle(enemy.transform.forward, Player.transform.position - enemy.transform.position) < 1);
        Frames(1);
        Assert.True(enemy.GetComponent<EnemyController>().recog);
    }

    [Fact]
    public void EndlessSpawnerIdlesWhilePausedAndAfterDeath()
    {
        Load("Inf");
        // Paused for four seconds, then resumed with the player dropped to y -21. Four more
        // seconds must spawn no tagged clone.
        Frames(1, "Escape");
        Seconds(4);
        Frames(1, "Escape");
        Player.transform.position = new Vector3(0, -21, 0);
        Seconds(4);
        Assert.DoesNotContain(Engine.objects, o => o.name.EndsWith("(Clone)") && o.tag != "Untagged");
    }
}
