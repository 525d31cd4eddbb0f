/*
 * Tests scene switching, pop-up stacking and closing, the type check on opened pop-ups, the
 * message pop-up and mini-route chaining. Scenes are opened by name with openScene, and the engine
 * is advanced frame by frame with Engine.Run. SceneA counts its fully-visible callbacks and
 * records its destroy callback, so a test can see when a replace has torn it down. Each test opens
 * its own first scene. Asynchronous opens are followed by a few frames so their callbacks have
 * fired before the asserts.
 */
namespace Game.Tests;

using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Scenes and pop-ups opened by name on the engine stand-in, as the game opens them.
public class SceneA : GameScene
{
    /// <summary>
    /// Incremented by onStartFullyVisible; the first test expects exactly 1 right after the scene
    /// is opened.
    /// </summary>
    public int fullyVisible;
    /// <summary>
    /// Set by onBeforeDestroy; the first test reads it after the loading scene has replaced this
    /// scene.
    /// </summary>
    public bool destroyedByReplace;
    protected override void onStartFullyVisible() { fullyVisible++; }
    protected override void onBeforeDestroy() { destroyedByReplace = true; }
}

/// <summary>
/// An empty subclass, so the second scene has a type distinct from SceneA for openScene&lt;T&gt;
/// and GameScene.activeScene checks.
/// </summary>
public class SceneB : GameScene
{
}

/// <summary>
/// PopUpA and PopUpB differ only in type; the refusal test names the PopUpB prefab while asking for
/// PopUpA.
/// </summary>
public class PopUpA : PopUp
{
}

public class PopUpB : PopUp
{
}

public class ScenesTests : GameTestBase
{
    /// <summary>
    /// Opens a pop-up by name and runs five frames so the completion callback can fire; returns
    /// null if the callback has not fired by then.
    /// </summary>
    private static T openPopUp<T>(GameScene parent, string name) where T : PopUp
    {
        T opened = null;
        PopUp.openPopUp<T>(parent, name, popUp => opened = popUp);
        Engine.Run(5);
        return opened;
    }

    [Fact]
    public void ScenesSwitchThroughTheLoadingSceneAndBack()
    {
        var first = openScene<SceneA>("SceneA");
        Assert.Same(first, GameScene.activeScene);
        Assert.True(first.isActive);
        Assert.Equal(1, first.fullyVisible);

        // The loading task reports 50 through its progress callback and then completes at once; up
        // to 120 frames are allowed for the interactive loading to finish.
        bool loaded = false;
        var task = new LoadingTaskSimple((p, done) => { p(50); done(); });
        LoadingScene.executeLoadingTaskInteractive(task, () => loaded = true);
        Assert.True(Engine.RunUntil(() => loaded, 120));
        Assert.IsType<LoadingScene>(GameScene.activeScene);
        Assert.True(first.destroyedByReplace);

        var second = openScene<SceneB>("SceneB");

        Assert.Same(second, GameScene.activeScene);
        // Unity's overloaded == treats a destroyed object as null, so this checks that the first
        // scene was destroyed, not that the variable was cleared.
        Assert.True(first == null);
        Assert.Empty(Object.FindObjectsOfType<LoadingScene>());
        // The new scene must be placed at a greater depth than the scene it replaced.
        Assert.True(second.myDepth > first.myDepth);
    }

    [Fact]
    public void PopUpsStackAboveTheSceneAndCloseThroughTheOverlay()
    {
        var scene = openScene<SceneA>("SceneA");
        int opened = 0;
        scene.signalOnPopUpOpened.AddListener(() => opened++);

        var lower = openPopUp<PopUpA>(scene, "PopUpA");
        var upper = openPopUp<PopUpB>(scene, "PopUpB");

        Assert.Same(scene, lower.parentScene);
        // Depth order: the pop-up opened later sits above the earlier one, and both sit above
        // their scene.
        Assert.True(upper.myDepth > lower.myDepth && lower.myDepth > scene.myDepth);
        Assert.Equal(2, opened);

        int closed = 0;
        upper.signalOnClose.AddListener(() => closed++);
        // Clicking the black overlay closes the top pop-up; 60 frames let its close finish before
        // the destroy is checked, and the lower pop-up must survive.
        upper.blackOverlay.signalOnClick.Invoke();
        Engine.Run(60);

        Assert.Equal(1, closed);
        Assert.True(upper == null);
        Assert.False(lower == null);
    }

    [Fact]
    public void APopUpOfTheWrongTypeIsRefused()
    {
        var scene = openScene<SceneA>("SceneA");

        PopUpA opened = null;
        // Asks for PopUpA but names the PopUpB prefab, so the type check fails: no callback fires
        // and no PopUpB is left behind.
        PopUp.openPopUp<PopUpA>(scene, "PopUpB", popUp => opened = popUp);
        Engine.Run(5);

        Assert.Null(opened);
        Assert.Empty(Object.FindObjectsOfType<PopUpB>());

        // The refused open is over: the next open is not refused.
        PopUp.openPopUp<PopUpA>(scene, "PopUpA", popUp => opened = popUp);
        Engine.Run(5);
        Assert.NotNull(opened);
    }

    [Fact]
    public void MessagePopUpShowsItsTextAndRunsItsButtonCallback()
    {
        var scene = openScene<SceneA>("SceneA");
        MessagePopUp popUp = null;
        int clicked = 0;
        // The onButtonClick from Params runs when continueButton is pressed, and the pop-up is
        // destroyed within the following 60 frames.
        MessagePopUp.createPopUp(scene, "NoInternetPopUp",
            new MessagePopUp.Params { title = "Offline", message = "No connection", onButtonClick = () => clicked++ },
            p => popUp = p);
        Engine.Run(5);

        Assert.Equal("No connection", popUp.label.text);
        popUp.continueButton.onClick();
        Engine.Run(60);

        Assert.Equal(1, clicked);
        Assert.True(popUp == null);
    }

    [Fact]
    public void MiniRoutesRunInOrderAndStopWhenAStepDoesNotCallBack()
    {
        var scene = openScene<SceneA>("SceneA");
        var steps = new List<string>();
        bool finished = false;
        // Builds a step that records its name and calls back only when goOn is true; a step that
        // never calls back stops the chain.
        MiniRoute step(string name, bool goOn) => (s, args, callback) => { steps.Add(name); if (goOn) callback(); };

        // The runner completes synchronously here: steps and finished are checked right after the
        // call with no frames run.
        MiniRouteRunner.startMiniRoute(scene, new MiniRouteParams(), new List<MiniRoute> { step("a", true), step("b", true) }, () => finished = true);
        Assert.Equal(new List<string> { "a", "b" }, steps);
        Assert.True(finished);

        steps.Clear();
        finished = false;
        MiniRouteRunner.startMiniRoute(scene, new MiniRouteParams(), new List<MiniRoute> { step("a", false), step("b", true) }, () => finished = true);
        Assert.Equal(new List<string> { "a" }, steps);
        Assert.False(finished);
    }
}
