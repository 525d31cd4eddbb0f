/*
 * Runs a two-step tutorial through two consecutive scripted moves and logs a first-session
 * analytics event on the first swipe. The flow is driven by the blocked UI, the step counter in
 * tutorial_status, and signalAnimationFinished. The animation after move 1 shows move 2 via step2,
 * and the animation after that calls passed(). Here the skip and continue handlers are wrapped in
 * explicit UnityAction objects, and Tutorial() builds an explicit LevelTutorialRunner.Runner. The
 * language binds these exactly as it binds a bare method group.
 */
using Sources.Platform.Analytics;
using UnityEngine;
using UnityEngine.Events;

public class LevelTutorial_x4 : LevelTutorial
{
    private const string TutorialID = "5-Level";

    /// <summary>
    /// Counts swipes since start; only reaching 1 matters.
    /// </summary>
    private int movesMade;

    private LevelTutorial_x4(LevelScene scene) : base("5-Level", scene)
    {
    }

    private void start()
    {
        level_scene.blockUI();
        level_scene.manager.signalSwipe.AddListener(onSwipe);
        level_scene._animation.signalAnimationFinished.AddListener(onAnimationEnd);
        step1();
    }

    private void onSwipe()
    {
        movesMade++;
        hideOverlay();
        // Checking == 1 logs once. Later swipes raise the counter to 2, 3 and so on without
        // logging.
        if (movesMade == 1)
        {
            FirstSession.logFirstSessionStep(FirstSessionEvent.Level5_Move1);
        }
    }

    private void onAnimationEnd()
    {
        if (!ended)
        {
            // Step 1 leads to the second move and step 2 to passed(); other values do nothing.
            if (tutorial_status.getStep() == 1)
            {
                step2();
            }
            else if (tutorial_status.getStep() == 2)
            {
                passed();
            }
        }
    }

    private void step1()
    {
        tutorial_status.startTutorial();
        // Move 1 pairs (4,4) with (4,3) and lists (3,2), (3,3) and (4,2). Together with (4,3),
        // these cells form a 2 by 2 square over columns 3 to 4 and rows 2 to 3.
        GameMove gameMove = new GameMove(new Point(4, 4), new Point(4, 3), new System.Collections.Generic.List<Point>
    {
      new Point(3, 2),
      new Point(3, 3),
      new Point(4, 2)
    }, false, true, null);
        TutorialConfig overlay_settings = new TutorialConfig()
        {
            hintPosition = TutorialHintPosition.Top,
            textBlockDesign = TutorialTextBlockDesign.NoContinueButton
        };
        Tutorial tutorial = createMoveOverlay(Translation._("Match 4 same color vegetables in a square!"), gameMove, overlay_settings);
        tutorial.signalSkipTutorialClick.AddListener(new UnityAction(skip));
        tutorial.signalContinueTutorialClick.AddListener(new UnityAction(skip));
        showMoveOverlay(tutorial, gameMove);
    }

    private void step2()
    {
        tutorial_status.moveToStep(2);
        // (5,1) and (4,1) are one column apart. The list holds (4,0) and (4,2), one on each side
        // of (4,1) in column 4.
        GameMove gameMove = new GameMove(new Point(5, 1), new Point(4, 1), new System.Collections.Generic.List<Point>
    {
      new Point(4, 0),
      new Point(4, 2)
    }, false, true, null);
        TutorialConfig overlay_settings = new TutorialConfig()
        {
            hintPosition = TutorialHintPosition.UpperEdge,
            textBlockDesign = TutorialTextBlockDesign.NoContinueButton
        };
        Tutorial tutorial = createMoveOverlay(Translation._("You created a Butterfly! Activate the Butterfly by creating a combination with it."), gameMove, overlay_settings);
        tutorial.signalSkipTutorialClick.AddListener(new UnityAction(skip));
        tutorial.signalContinueTutorialClick.AddListener(new UnityAction(skip));
        showMoveOverlay(tutorial, gameMove);
    }

    private static void startTutorial(LevelScene scene)
    {
        LevelTutorial_x4 levelTutorialX4 = new LevelTutorial_x4(scene);
        levelTutorialX4.start();
    }

    public static LevelTutorialRunner Tutorial()
    {
        return new LevelTutorialRunner(new LevelTutorialRunner.Runner(LevelTutorial_x4.startTutorial));
    }
}
