// Starts the game on the engine stand-in: loads the title, clicks its buttons and prints what a
// player would see.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    const float FrameTime = 1 / 30f;

    static void Main()
    {
        Scenes.Register();
        UnityEngine.Random.InitState(1);
        Title();
    }

    static void Frames(int count, params string[] held)
    {
        for (int i = 0; i < count; i++) Engine.Frame(FrameTime, held);
    }

    // ボタンを押して、読み込まれたシーンを表示する
    static void Click(string button, string method)
    {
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
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        Frames(1);
        Console.WriteLine($"  cursor visible {Cursor.visible}, lock {Cursor.lockState}");
        foreach (var m in new[] { "OnClick", "inf", "fun" }) Click("/Canvas/TitleMenu", m);
        foreach (var m in new[] { "OnClick", "second", "third", "toTitle" }) Click("/Canvas/StageSelect", m);
        foreach (var m in new[] { "title", "retry" }) Click("/Canvas/GameOverMenu", m);
        Frames(1);
        Console.WriteLine($"  SystemData after {SceneManager.GetActiveScene().name} loaded again: "
            + $"{GameObject.FindGameObjectsWithTag("GameController").Length} in the scene, the first one kept");
        GameObject.Find("/Canvas/TitleMenu").SendMessage("quit");
        Console.WriteLine($"  TitleMenu quit() -> application quitting: {Application.quitRequested}");
    }
}
