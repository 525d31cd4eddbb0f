// The engine's part of a start, and no more: the first scene holds one object with the Launcher;
// frames run until the game waits for the player (a scene shown past loading, or a pop-up waiting
// for a touch) or the frame limit. Everything else is the game's own code.
// Usage: dotnet run --project start [frames]
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 3600;
        new GameObject("Launcher").AddComponent<Launcher>();
        Engine.RunUntil(() => (GameScene.activeScene != null && GameScene.activeScene.isActive && !(GameScene.activeScene is LoadingScene))
            || UnityEngine.Object.FindObjectsOfType<PopUp>().Any(p => !p.hideStarted), frames);
        Engine.Run(120);
        string popUps = string.Join(", ", UnityEngine.Object.FindObjectsOfType<PopUp>().Select(p => p.GetType().Name));
        Console.WriteLine("[start] active scene: " + (GameScene.activeScene != null ? GameScene.activeScene.GetType().Name : "none")
            + (popUps.Length > 0 ? "; open pop-ups: " + popUps : ""));
        Application.Quit();
        return 0;
    }
}
