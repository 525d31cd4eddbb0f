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

    protected static string PlayerPrefsFile()
    {
        return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
    }

    public void Dispose()
    {
        Engine.Reset();
    }
}
