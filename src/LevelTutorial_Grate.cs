/*
 * Shows one guided move that unlocks vegetables under a grate, then calls passed() on the first
 * finished animation while still at step 1. It runs only while the static shown flag stays false,
 * because startTutorial sets that flag and IsTimeForTutorial returns its negation.
 */
using UnityEngine;
using System.Collections.Generic;

//*******************************************
// Tutorial for Grate (new obstacle)
//*******************************************
public class LevelTutorial_Grate : LevelTutorial
{
    private const string TutorialID = "LevelTutorial_Grate";

    public static LevelTutorialRunner Tutorial() { return new LevelTutorialRunner(startTutorial, IsTimeForTutorial); }

    private LevelTutorial_Grate (LevelScene scene) : base (TutorialID, scene) {}
    
    private void start() {
        level_scene.blockUI();
        level_scene.manager.signalSwipe.AddListener( hideOverlay );
        level_scene._animation.signalAnimationFinished.AddListener( onAnimationEnd );

        step1(); 
    }

    private void onAnimationEnd() {
        // Checks ended and the step together, because a single-step tutorial has no other step to
        // move to.
        if (!ended && tutorial_status.getStep() == 1) passed();
    }

    private void step1() {
        tutorial_status.startTutorial();
        // With the start cell (1, 3), the listed cells form column 1 from y 3 to 5.
        GameMove move = new GameMove(new Point(1, 3), new Point(0, 3), new List<Point>() { new Point(1, 4), new Point(1, 5) });
        TutorialConfig config = new TutorialConfig();
        config.hintPosition = TutorialHintPosition.Top;
        config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
        Tutorial tutorial = createMoveOverlay (Translation._("Unlock the vegetables under the Grate by making a match with it."), move, config);

        tutorial.signalSkipTutorialClick.AddListener ( skip );
        tutorial.signalContinueTutorialClick.AddListener ( skip );

        showMoveOverlay ( tutorial, move );
    }
    /// <summary>
    /// Static flag shared across scenes and set before the tutorial starts.
    /// </summary>
    private static bool shown = false;


    private static void startTutorial(LevelScene scene) {
        shown = true;
        LevelTutorial_Grate tut = new LevelTutorial_Grate(scene);
        tut.start();
    }

    private static bool IsTimeForTutorial(LevelScene scene) { return !shown; }
}
