// The game's scenes, built in code as Unity would load them from its scene files (which are not
// part of this repository). The example program and the tests both play these.
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Engine.scenes["Title"] = Title;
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
        Make("SystemData").AddComponent<SystemData>().gameObject.tag = "GameController";
    }
}
