/*
 * Runs a LoadingTask inside the loading scene, passing its progress to loadingBar and calling back
 * only after the task has finished and the scene's onAwake has run. executeLoadingTaskInteractive
 * opens the scene through getLoadingTask and LoadingTaskExecutor, then hands the real task to
 * runLoadingTask on the opened instance. If no scene instance was delivered, it logs an exception
 * and runs the task directly, with no bar.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Sources.Utilities.Loading;


public class LoadingScene : GameScene
{
    public LoadingBar loadingBar;

    /// <summary>
    /// Set in onAwake; waitUntilLoadingHasArrived holds back the result callback until it is true.
    /// </summary>
    private bool this_arrived;

    private const string Loading = "Loading";

    private static CallbackVoid emptyCallback;

    /// <summary>
    /// Starts at -1 and is reset on each run, so the first report, even 0, differs and reaches the
    /// bar.
    /// </summary>
    private int _last_percents = -1;

    protected override void onAwake()
    {
        this_arrived = true;
    }

    public void runLoadingTask(LoadingTask task, CallbackVoid result)
    {
        float startTime = Time.time;
        _last_percents = -1;
        task.prepare();
        task.start(percents =>
        {
            // Repeated reports of the same percentage are dropped, so the bar only updates on a
            // change.
            if (percents != _last_percents)
            {
                _last_percents = percents;
                loadingBar.updatePercents(percents);
            }
        }, () =>
        {
            waitUntilLoadingHasArrived(result);
            if (LoadingTimer.SHOW_LOADING_PROFILING)
            {
                float loadingTime = Time.time - startTime;
                Debug.Log("[LoadingScene] loading time = " + loadingTime + "s");
            }
        });
    }

    private void waitUntilLoadingHasArrived(CallbackVoid result)
    {
        // Polls once per frame, so a task that completes before onAwake waits here until the scene
        // has arrived.
        if (this_arrived)
            result();
        else
            EachSecond.onNextFrame(() =>
            {
                waitUntilLoadingHasArrived(result);
            });
    }

    public static LoadingTask getLoadingTask(Callback<LoadingScene> callback)
    {
        return getOpenSceneLoadingTask(Loading, callback);
    }

    public static void executeLoadingTaskInteractive(LoadingTask task, CallbackVoid callback = null)
    {
        if (callback == null)
            callback = () => { };

        LoadingScene openedScene = null;
        var openLoadingSceneTask = LoadingScene.getLoadingTask(scene =>
        {
            openedScene = scene;
        });

        LoadingTaskExecutor.execute(openLoadingSceneTask, () =>
        {
            if (openedScene != null)
                openedScene.runLoadingTask(task, callback);
            else
            {
                Debug.LogException(new Exception("Failed to open Loading Scene"));
                LoadingTaskExecutor.execute(task, callback);
            }
        });
    }

}
