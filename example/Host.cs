// The host's hands on a running scene, 30 frames a second: the example program and the tests both
// play the game through these.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// One frame at 30 frames a second, so the example program counts 30 frames as one second: 90
    /// frames make 3 s and 60 make 2 s.
    /// </summary>
    public const float FrameTime = 1 / 30f;

    public static void Frames(int count, params string[] held)
    {
        for (int i = 0; i < count; i++) Engine.Frame(FrameTime, held);
    }

    public static GameObject Player => GameObject.Find("/Player");
    public static string Hud(string name) => GameObject.Find("/Canvas/UIImage/" + name).GetComponent<Text>().text;
    public static float Alpha(string name) => GameObject.Find("/Canvas/" + name).GetComponent<CanvasRenderer>().GetAlpha();
    /// <summary>
    /// Counts by name over Engine.objects, which holds only objects in the scene, so prefabs taken
    /// out by Engine.Prefab are not counted.
    /// </summary>
    public static int Count(string name) => Engine.objects.Count(o => o.name == name);

    // アイテムの所へ行って戻る
    public static void Pick(string item)
    {
        // One frame standing on the item gives its trigger a chance to act. Then the player goes
        // back to (0, 1, 0), its start point in Scenes.Stage.
        Player.transform.position = GameObject.Find("/" + item).transform.position;
        Frames(1);
        Player.transform.position = new Vector3(0, 1, 0);
    }

    // 敵の代わりに弾を撃つ
    public static GameObject Shoot(Vector3 from, Vector3 velocity, int damage = 10)
    {
        var shot = (GameObject)Object.Instantiate(Scenes.enemyShot, from, Quaternion.identity);
        shot.GetComponent<EnemyShot>().velocity = velocity;
        shot.GetComponent<EnemyShot>().damage = damage;
        return shot;
    }

    public static void ShotAtPlayer(int damage = 10)
    {
        // The shot starts 4 units ahead of the player along +z and flies toward -z. Then 15
        // frames, half a second, pass.
        Shoot(Player.transform.position + new Vector3(0, 0, 4), new Vector3(0, 0, -0.3f), damage);
        Frames(15);
    }
}
