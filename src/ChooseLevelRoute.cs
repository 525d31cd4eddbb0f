/*
 * Picks and starts tutorials on the level selection screen. Each ChooseTutorialRunner pairs a
 * check on a level id with a routine that runs the tutorial and later calls a completion callback.
 * miniRoute asks the first list, in listed order, for a tutorial that matches the player's next
 * level, then either runs it or continues at once. showLevelTutorial checks the starting-booster
 * list against a level the caller passes in.
 */
using System.Collections.Generic;
using Sources.Economics.Boosters;

/// <summary>
/// Both delegates are public fields, so callers invoke them directly; note that the constructor
/// takes the runner first and the checker second.
/// </summary>
public class ChooseTutorialRunner
{
    public delegate bool Checker(int next_level_id);

    public delegate void Runner(ChooseLevelScene scene, CallbackVoid callback);

    public Checker isTimeForTutorial;

    public Runner startTutorial;
    public ChooseTutorialRunner(Runner startTutorial, Checker isTimeForTutorial)
    {
        this.isTimeForTutorial = isTimeForTutorial;
        this.startTutorial = startTutorial;
    }
}


public class ChooseLevelTutorials
{
    private static readonly List<ChooseTutorialRunner> Tutorials = new List<ChooseTutorialRunner>()
    {
        Tutorial_LevelClick.onBeforeLevel(2), 
        Tutorial_StarterPack.onBeforeLevel(15), 
        Tutorial_DailyBonus.onBeforeLevel(8),
    };

    private static readonly List<ChooseTutorialRunner> StaringBoostersTutorials = new List<ChooseTutorialRunner>()
    {
        StartingBoosters_Tutorial.onBeforeLevel(22, Booster.Start_Super),
        StartingBoosters_Tutorial.onBeforeLevel(17, Booster.Start_BombStripe),
        StartingBoosters_Tutorial.onBeforeLevel(26, Booster.Start_Moves5),
    };

    /// <summary>
    /// Each wrapper captures its own called flag in the closure, so the wrapped callback runs on
    /// the first call only and later calls are ignored.
    /// </summary>
    private static CallbackVoid ensureOnlyOnce(CallbackVoid fn)
    {
        var called = false;
        return delegate
        {
            if (called == false)
            {
                called = true;
                fn();
            }
        };
    }

    private static ChooseTutorialRunner getNextTutorial()
    {
        int next_level_id = LevelManager.Instance.playerNextLevel;
        // The first match in list order wins, not the lowest level, so reordering the entries
        // changes which tutorial takes priority when several checks pass.
        foreach (var tutorial in Tutorials)
        {
            if (tutorial.isTimeForTutorial(next_level_id))
            {
                return tutorial;
            }
        }

        return null;
    }

    public static bool showLevelTutorial(ChooseLevelScene scene, int level_id)
    {
        foreach (var tutorial in StaringBoostersTutorials)
        {
            if (tutorial.isTimeForTutorial(level_id))
            {
                tutorial.startTutorial(scene, () => { });
                return true;
            }
        }

        return false;
    }

    public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
    {
        var runner = getNextTutorial();
        if (runner != null)
        {
            callback = ensureOnlyOnce(callback);
            // The as cast yields null when the scene is not a ChooseLevelScene.
            runner.startTutorial(scene as ChooseLevelScene, callback);
        }
        else
        {
            callback();
        }
    }
}
