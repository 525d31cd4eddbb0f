/*
 * Shows one guided move that teaches moving a ball into the box, then calls passed() on the first
 * finished animation while the step is 1. Swipes hide the overlay, and skip and continue both end
 * the tutorial through skip.
 */
using UnityEngine;
using System.Collections.Generic;

//*******************************************
// Tutorial on moving the ball down into the box (level 83)
//*******************************************
public class LevelTutorial_MoveDown : LevelTutorial
{
    private const string TutorialID = "83-Level";

    public static LevelTutorialRunner Tutorial() { return new LevelTutorialRunner(startTutorial, null); }

    private LevelTutorial_MoveDown (LevelScene scene) : base (TutorialID, scene) {}
    
    private void start() {
        level_scene.blockUI();
        level_scene.manager.signalSwipe.AddListener( hideOverlay );
        level_scene._animation.signalAnimationFinished.AddListener( onAnimationEnd );

        step1(); 
    }

    private void onAnimationEnd() {
        // There is a single step, so the first finished animation completes the tutorial.
        if (!ended && tutorial_status.getStep() == 1) passed();
    }

    private void step1() {
        tutorial_status.startTutorial();
        // With the start cell (2, 7), the listed cells make row 7 from x 2 to 4. The last list
        // adds all of column 2 from y 0 to 8 plus those two cells, eleven points in all.
        GameMove move = new GameMove(new Point(2, 7), new Point(2, 6), new List<Point>() { new Point(3, 7), new Point(4, 7) }, false, true, new List<Point>() { new Point(2, 0),new Point(2, 1), new Point(2, 2), new Point(2, 3), new Point(2, 4), new Point(2, 5), new Point(2, 6), new Point(2, 7), new Point(2, 8), new Point(3, 7), new Point(4, 7) });
        TutorialConfig config = new TutorialConfig();
        config.hintPosition = TutorialHintPosition.UpperEdge;
        config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
        Tutorial tutorial = createMoveOverlay (Translation._("Move the ball in the box. Collect all of them to make the kitty happy!"), move, config);

        tutorial.signalSkipTutorialClick.AddListener ( skip );
        tutorial.signalContinueTutorialClick.AddListener ( skip );

        showMoveOverlay ( tutorial, move );
    }

    private static void startTutorial(LevelScene scene) {
        LevelTutorial_MoveDown tut = new LevelTutorial_MoveDown(scene);
        tut.start();
    }
}
