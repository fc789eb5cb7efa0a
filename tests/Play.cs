/*
 * Makes every test start from a reset engine with fixed random numbers, and gives helpers for
 * loading scenes, clicking and timing. Host's static members are usable unqualified in every test
 * file.
 */
global using static Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the engine afresh and plays the example's scenes, 30 frames a second.
public abstract class Play
{
    protected Play()
    {
        Engine.Reset();
        Scenes.Register();
        // A fixed seed makes random choices, such as sound variants and spawn spots, repeat from
        // run to run.
        UnityEngine.Random.InitState(0);
    }

    protected static void Load(string scene)
    {
        Engine.Load(scene);
        Frames(1);
    }

    /// <summary>
    /// Rounding matters: 0.2 s at 30 frames a second must give 6 frames, where truncating a float
    /// slightly under 6 would give 5. 1.9 s gives 57.
    /// </summary>
    protected static void Seconds(float seconds, params string[] held) => Frames((int)System.MathF.Round(seconds / FrameTime), held);

    protected static string Scene => SceneManager.GetActiveScene().name;

    // UIのボタンのようにメッセージを送って、次のフレームでシーンが読み込まれる
    protected static void Click(string path, string method)
    {
        GameObject.Find(path).SendMessage(method);
        Frames(1);
    }

    protected static PlayerControl Control => Player.GetComponent<PlayerControl>();
    protected static Animator Gun => GameObject.Find("/BukiUI").GetComponent<Animator>();
}
