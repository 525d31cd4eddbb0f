/*
 * Shows one guided move on the screw obstacle, then calls passed() on the first finished animation
 * while still at step 1. Swipes hide the overlay, and skip and continue both end the tutorial
 * through skip.
 */
using UnityEngine;
using System.Collections.Generic;

//*******************************************
// Tutorial for screw/spiral (Level 36)
//*******************************************
public class LevelTutorial_Spiral : LevelTutorial
{
    private const string TutorialID = "36-Level";

    public static LevelTutorialRunner Tutorial() { return new LevelTutorialRunner(startTutorial, null); }

    private LevelTutorial_Spiral (LevelScene scene) : base (TutorialID, scene) {}
    
    private void start() {
        level_scene.blockUI();
        level_scene.manager.signalSwipe.AddListener( hideOverlay );
        level_scene._animation.signalAnimationFinished.AddListener( onAnimationEnd );

        step1(); 
    }

    private void onAnimationEnd() {
        // The ended check stops late animations from calling passed() again after the tutorial has
        // ended.
        if (!ended && tutorial_status.getStep() == 1) passed();
    }

    private void step1() {
        tutorial_status.startTutorial();
        // With the start cell (0, 5), the listed cells form column 0 from y 3 to 5. The last list
        // holds (1, 4), beside that column and next to the target (1, 5).
        GameMove move = new GameMove(new Point(0, 5), new Point(1, 5), new List<Point>() { new Point(0, 4), new Point(0, 3) }, false, true, new List<Point>() { new Point(1, 4) });
        TutorialConfig config = new TutorialConfig();
        config.hintPosition = TutorialHintPosition.Top;
        config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
        Tutorial tutorial = createMoveOverlay (Translation._("Make matches or explode super-vegetables near the Screw to remove it."), move, config);

        tutorial.signalSkipTutorialClick.AddListener ( skip );
        tutorial.signalContinueTutorialClick.AddListener ( skip );

        showMoveOverlay ( tutorial, move );
    }


    private static void startTutorial(LevelScene scene) {
        LevelTutorial_Spiral tut = new LevelTutorial_Spiral(scene);
        tut.start();
    }
}
