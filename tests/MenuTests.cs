/*
 * Checks the menu screens by sending button messages through the Play harness and reading the
 * active scene name or the quit flag afterwards. Title frees the cursor, and its menus and the
 * stage select map each message to one scene. The game over menu can quit, retry the active scene
 * or return to the title. The clear button's target depends on its NextType, and SystemData
 * survives reloads as one shared instance.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void TitleShowsTheCursorAndItsButtonsLoadTheirScenes()
    {
        // The cursor is hidden and locked beforehand, so loading Title must undo both.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        Load("Title");
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        foreach (var (method, scene) in new[] { ("OnClick", "FirstTalk"), ("inf", "Inf"), ("fun", "Fun") })
        {
            // Title is reloaded before every click, because each click leaves it.
            Load("Title");
            Click("/Canvas/TitleMenu", method);
            Assert.Equal(scene, Scene);
        }
        Load("Title");
        Click("/Canvas/TitleMenu", "quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void StageSelectLoadsEachStage()
    {
        foreach (var (method, scene) in new[] { ("OnClick", "test"), ("second", "Office1"), ("third", "sci"), ("toTitle", "Title") })
        {
            Load("Title");
            Click("/Canvas/StageSelect", method);
            Assert.Equal(scene, Scene);
        }
    }

    [Fact]
    public void GameOverMenuQuitsGoesToTitleOrRetriesTheActiveScene()
    {
        Load("Title");
        Click("/Canvas/GameOverMenu", "quit");
        Assert.True(Application.quitRequested);
        Load("Office1");
        // A fresh root object holding only Quit is enough to receive the messages. Retry reloads
        // the active scene, Office1.
        new GameObject("GameOverMenu").AddComponent<Quit>();
        Click("/GameOverMenu", "retry");
        Assert.Equal("Office1", Scene);
        new GameObject("GameOverMenu").AddComponent<Quit>();
        Click("/GameOverMenu", "title");
        Assert.Equal("Title", Scene);
    }

    /// <summary>
    /// Each NextType is paired with the scene it loads. INF_ and FUN both return to Title.
    /// </summary>
    [Theory]
    [InlineData(ClearNext.NextType.GROUND, "SecondScene")]
    [InlineData(ClearNext.NextType.OFFICE, "ThirdScene")]
    [InlineData(ClearNext.NextType.SCI, "LastBattle")]
    [InlineData(ClearNext.NextType.SAMPLE, "Sample")]
    [InlineData(ClearNext.NextType.LAST_BATTLE, "Last")]
    [InlineData(ClearNext.NextType.INF_, "Title")]
    [InlineData(ClearNext.NextType.FUN, "Title")]
    public void NextButtonLoadsTheSceneAfterTheClear(ClearNext.NextType next, string scene)
    {
        Load("Title");
        new GameObject("NextButton").AddComponent<ClearNext>().nextType = next;
        // The new component runs for one frame before it is clicked.
        Frames(1);
        Click("/NextButton", "click");
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void SystemDataIsKeptOnceAcrossLoads()
    {
        Load("Title");
        var kept = SystemData.systemData;
        Load("Title");
        Assert.Same(kept, SystemData.systemData);
        Assert.Single(Engine.objects, o => o.GetComponent<SystemData>());
        // The private score is set through reflection because no setter is used here.
        // resetForNewGame must bring it from 500 back to 0.
        typeof(SystemData).GetField("m_nScore", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(kept, 500);
        kept.resetForNewGame();
        Assert.Equal(0, typeof(SystemData).GetField("m_nScore", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(kept));
    }
}
