[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests;

using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;


// Each test starts on a fresh engine: no objects or scenes, time at zero, PlayerPrefs and the secured storage in a new
// folder, and offline.
public abstract class GameTestBase : IDisposable
{
    protected GameTestBase()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        // The secured storage keeps the first folder it finds for the process (PersistantPath): each test finds its own.
        typeof(PersistantPath).GetField("_persistantChecked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(PersistantPath).GetField("_persistantFolder", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Engine.Reset();
    }

    // Opens a scene by name as the game does, and runs it until it is shown.
    protected static T openScene<T>(string name) where T : GameScene
    {
        T opened = null;
        bool done = false;
        LoadingTaskExecutor.execute(GameScene.getOpenSceneLoadingTask<T>(name, scene => opened = scene), () => done = true);
        Assert.True(Engine.RunUntil(() => done, 60));
        Engine.Run(2);
        return opened;
    }

    protected static GameScene openScene()
    {
        return openScene<GameScene>("GameScene");
    }

    protected static string PlayerPrefsFile()
    {
        return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
    }

    // Online lasts for the process once signed in (the game has no path back to offline), and so does the last network
    // check: the next test starts offline and unchecked, as a new process does.
    public void Dispose()
    {
        foreach (string field in new[] { "is_online", "extended_check_done", "extneded_check_online", "extended_check_running" })
            typeof(ApiOnline).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Engine.Reset();
    }
}
