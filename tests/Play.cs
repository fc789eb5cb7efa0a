using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the engine afresh and plays the example's scenes, 30 frames a second.
public abstract class Play
{
    protected const float FrameTime = 1 / 30f;

    protected Play()
    {
        Engine.Reset();
        Scenes.Register();
        UnityEngine.Random.InitState(0);
    }

    protected static void Load(string scene)
    {
        Engine.Load(scene);
        Frames(1);
    }

    protected static void Frames(int count, params string[] held)
    {
        for (int i = 0; i < count; i++) Engine.Frame(FrameTime, held);
    }

    protected static void Seconds(float seconds, params string[] held) => Frames((int)System.MathF.Round(seconds / FrameTime), held);

    protected static string Scene => SceneManager.GetActiveScene().name;

    // UIのボタンのようにメッセージを送って、次のフレームでシーンが読み込まれる
    protected static void Click(string path, string method)
    {
        GameObject.Find(path).SendMessage(method);
        Frames(1);
    }

    protected static GameObject Player => GameObject.Find("/Player");
    protected static PlayerControl Control => Player.GetComponent<PlayerControl>();
    protected static Animator Gun => GameObject.Find("/BukiUI").GetComponent<Animator>();
    protected static string Hud(string name) => GameObject.Find("/Canvas/UIImage/" + name).GetComponent<Text>().text;
    protected static int Count(string name) => Engine.objects.Count(o => o.name == name);

    // アイテムの所へ行って戻る
    protected static void Pick(string item)
    {
        Player.transform.position = GameObject.Find("/" + item).transform.position;
        Frames(1);
        Player.transform.position = new Vector3(0, 1, 0);
    }
}
