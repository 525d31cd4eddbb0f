/*
 * Shows one guided move that teaches the tomato plant, then calls passed() once that move's
 * animation finishes while the step is still 1. A swipe hides the overlay, and the skip and
 * continue signals both end the tutorial through skip.
 */
using UnityEngine;
using System.Collections.Generic;

//*******************************************
// Tutorial for exploding gameboard for fruit plants
//*******************************************
public class LevelTutorial_FruitCreator : LevelTutorial
{
    private const string TutorialID = "31-Level";

    public static LevelTutorialRunner Tutorial() { return new LevelTutorialRunner(startTutorial, null); }

    private LevelTutorial_FruitCreator (LevelScene scene) : base (TutorialID, scene) {}
    
    private void start() {
        level_scene.blockUI();
        level_scene.manager.signalSwipe.AddListener( hideOverlay );
        level_scene._animation.signalAnimationFinished.AddListener( onAnimationEnd );

        step1(); 
    }


    private void onAnimationEnd() {
        if (!ended) {
            // Only step 1 exists here, so the first finished animation after the move completes
            // the tutorial.
            if (tutorial_status.getStep() == 1) passed();
        }
    }

    private void step1() {
        tutorial_status.startTutorial();
        // With the start cell (4, 1), the listed cells form row 1 from x 4 to 6; the last list
        // holds (4, 0), in the same column 4 as the swap.
        GameMove move = new GameMove(new Point(4, 1), new Point(4, 2), new List<Point>() { new Point(5, 1), new Point(6, 1) }, false, true, new List<Point>() { new Point(4, 0) });

        TutorialConfig config = new TutorialConfig();
        config.hintPosition = TutorialHintPosition.Top;
        config.textBlockDesign = TutorialTextBlockDesign.NoContinueButton;
        Tutorial tutorial = createMoveOverlay (Translation._("It is a tomato plant. Detonate something near the plant to create new tomatoes."), move, config);

        tutorial.signalSkipTutorialClick.AddListener ( skip );
        tutorial.signalContinueTutorialClick.AddListener ( skip );

        showMoveOverlay ( tutorial, move );
    }

    private static void startTutorial(LevelScene scene) {
        LevelTutorial_FruitCreator tut = new LevelTutorial_FruitCreator(scene);
        tut.start();
    }
}
