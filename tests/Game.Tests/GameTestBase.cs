[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests;

using System;
using System.IO;
using UnityEngine;
using Xunit;


// Each test starts on a fresh engine: no objects or scenes, time at zero, and PlayerPrefs in a new folder.
public abstract class GameTestBase : IDisposable
{
    protected GameTestBase()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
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

    public void Dispose()
    {
        Engine.Reset();
    }
}
