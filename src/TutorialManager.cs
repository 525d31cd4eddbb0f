/*
 * Runs the first-session tutorial flow and a few tutorial hooks. When the next level is 1,
 * redirectOnStart returns a loading list. That list first runs a story step that only logs two
 * skip events, then builds a choose-level scene whose custom route plays the welcome-intro dialog
 * and, once it ends, opens level 1. Other members decide when the play and tasks arrows show and
 * react to finished tasks.
 */
using Sources.api;
using Sources.api.entities;
using Sources.Builder.Tutorials;
using Sources.Managers;
using Sources.Managers.PushNotifications;
using Sources.Platform.Analytics;
using Sources.World.Dialogs.Entities;
using Sources.World.Map.MainCharacters;
using Sources.World.Map.Viewer;
using Sources.World.Tasks;
using Sources.World.Tasks.Entities;
using UnityEngine;

public static class TutorialManager
{
    public static readonly SignalVoid signalOnTaskFinished = new SignalVoid();

    /// <summary>
    /// Returns true only for level 1, after the choose-level scene has been opened, so the caller
    /// learns that the redirect already happened.
    /// </summary>
    public static bool redirectOnLevelWin(int level_id)
    {
        if (level_id == 1)
        {
            LevelManager.Instance.openChooseLevelScene(new ChooseLevelScene.Params());
            return true;
        }

        return false;
    }

    private static void showGameStoryPopUp(CallbackVoid callback)
    {
        FirstSession.logFirstSessionStep(FirstSessionEvent.GameStory_Started_Skip);
        FirstSession.logFirstSessionStep(FirstSessionEvent.GameStory_Finished_Skip);

        callback();
    }

    /// <summary>
    /// A missing dialog calls back at once. Otherwise the dialog starts on the next frame, and
    /// heroes stay turned off until it completes, whatever its success value.
    /// </summary>
    public static void showDialog(ChooseLevelScene scene, string id, CallbackVoid callback)
    {
        AliceHero3D.isWelcomeMade = true;
        var dialog = WorldHolder.Instance.dialogs.getDialog(id);
        if (dialog == null)
        {
            callback();
            return;
        }

        FirstSession.logFirstSessionStep(FirstSessionEvent.InitialDialog_DialogStart);
        WorldHerosController.isTurnedOff = true;
        EachSecond.onNextFrame(() => scene.dialogViewer.startDialog(dialog, success =>
        {
            WorldHerosController.isTurnedOff = false;
            FirstSession.logFirstSessionStep(FirstSessionEvent.InitialDialog_DialogFinished);
            callback();
        }));
    }

    private static void showWelcomeDialog(ChooseLevelScene scene, CallbackVoid callback)
    {
        showDialog(scene, "welcome-intro", callback);
    }

    private static void openFirstLevel()
    {
        FirstSession.logFirstSessionStep(FirstSessionEvent.Level1_StartLoading);
        var level = LevelManager.Instance.getLevelById(1);

        LevelScene.openScene(new LevelScene.Params
        {
            level = new MainLevelInfoExtra(level)
        });
    }

    private static LoadingTask getShowGameStoryTask()
    {
        return LoadingTaskSimple.create(showGameStoryPopUp);
    }

    private static LoadingTask getFirstSceneOpenintTask()
    {
        var parameters = new ChooseLevelScene.Params
        {
            customRoute = scene =>
            {
                showWelcomeDialog(scene, openFirstLevel);
            },
            
        };
        AliceHero3D.isWelcomeMade = true;
        var loadingTask = ChooseLevelScene.getLoadingTask(parameters);
        return loadingTask;
    }

    private static LoadingTask planFirstSceneOpening()
    {
        // Passes the factory itself, so the choose-level loading task is not built while the list
        // is being put together.
        return new LoadingTaskDelayed(getFirstSceneOpenintTask);
    }

    private static LoadingTask onFirstLaunch()
    {
        var taskList = new LoadingTaskList();

        taskList.addTask(getShowGameStoryTask(), 30);
        taskList.addTask(planFirstSceneOpening(), 70);
        return taskList;
    }

    public static LoadingTask redirectOnStart()
    {
        var playerLevelInfo = LevelManager.Instance;
        // Returns null for any other player, so callers must handle a null task.
        if (playerLevelInfo.playerNextLevel == 1) return onFirstLaunch();

        return null;
    }

    public static bool isTimeToShowPlayArrow()
    {
        if (TaskManager.Instance.getStarsQuantity() == 0 && LevelManager.Instance.playerNextLevel < 5)
            return true;
        return false;
    }

    /// <summary>
    /// True only when stars are not zero and the next level is below 5. For example, 2 stars at
    /// level 3 shows the tasks arrow, and 0 stars at level 3 shows the play arrow.
    /// </summary>
    public static bool isTimeToShowTasksArrow()
    {
        if (!isTimeToShowPlayArrow() && LevelManager.Instance.playerNextLevel < 5)
            return true;
        return false;
    }

    /// <summary>
    /// Task 3 opens the nickname popup and logs when it is ready; task 7 opens the pet-name popup.
    /// Any other positive id tries a builder tutorial and fires signalOnTaskFinished only when none
    /// starts. Ids of 0 or below do nothing.
    /// </summary>
    public static void onTaskFinished(SerTask task)
    {
        if (task.taskId == 3)
            ChangePlayerNamePopUp.createPopUp(GameScene.activeScene, ChangePlayerNamePopUp.Mode.ChangeNickname,
                logChangeNickName);
        else if (task.taskId == 7)
            ChangePlayerNamePopUp.createPopUp(GameScene.activeScene, ChangePlayerNamePopUp.Mode.ChangePetName,
                () => { });
        else if (task.taskId > 0)
        {
            if (!BuilderTutorials.startTaskTutorial(task)) signalOnTaskFinished.Invoke();
        }
    }

    private static void logChangeNickName()
    {
        FirstSession.logFirstSessionStep(FirstSessionEvent.Task2_NicknameReady);
    }
}
