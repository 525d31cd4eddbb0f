/*
 * Teaches the bomb power-up in two guided moves on the board. start blocks the UI, counts swipes
 * in onSwipe and routes finished animations to onAnimationEnd. The animation of step1's move opens
 * step2, and the next finished animation calls passed().
 */
using UnityEngine;
using System.Collections.Generic;
using Sources.Platform.Analytics;

//*******************************************
// Tutorial for the bomb power-up
//*******************************************
public class LevelTutorial_FruitBomb : LevelTutorial
{
	private const string TutorialID = "4-Level";

    public static LevelTutorialRunner Tutorial() { return new LevelTutorialRunner(startTutorial, null); }

    private LevelTutorial_FruitBomb (LevelScene scene) : base (TutorialID, scene) {}
    
    private void start() {
        level_scene.blockUI();
        level_scene.manager.signalSwipe.AddListener( onSwipe );
        level_scene._animation.signalAnimationFinished.AddListener( onAnimationEnd );

		step1(); 
    }

    /// <summary>
    /// Counts swipes for the whole tutorial; only the first one is logged as a first-session step.
    /// </summary>
    private int movesMade;

    private void onSwipe() {
        movesMade++;
        hideOverlay();
        // Later swipes still increment the counter but log nothing.
        if (movesMade == 1) FirstSession.logFirstSessionStep(FirstSessionEvent.Level4_Move1);
    }
    
    private void onAnimationEnd() {
        // The ended guard keeps a late animation from calling step2 or passed() again after the
        // tutorial has finished.
        if (!ended) {
            if (tutorial_status.getStep() == 1) step2();
                else if (tutorial_status.getStep() == 2) passed();
        }
    }


	private void step1() {
		tutorial_status.startTutorial ();
		Point p1 = new Point(3, 3);
		Point p2 = new Point(2, 3);
		// The four listed cells plus the target (2, 3) give five cells: row 3 from x 0 to 2 and
		// column 2 from y 2 to 4.
		GameMove move = new GameMove(p1, p2, new List<Point>() { new Point(1, 3), new Point(0, 3), new Point(2, 4), new Point(2, 2) });
		TutorialConfig config = new TutorialConfig();
		config.hintPosition = TutorialHintPosition.Top;
		config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
		Tutorial tutorial = createMoveOverlay (Translation._("You have to match 5 pieces to create a Bomb power-up."), move, config);
		
		tutorial.signalSkipTutorialClick.AddListener ( skip );
		tutorial.signalContinueTutorialClick.AddListener ( skip );
		
		showMoveOverlay ( tutorial, move );
	}
	
	private void step2() {
		tutorial_status.moveToStep(2);
		Point p1 = new Point(3, 1);
		Point p2 = new Point(3, 2);
		// The listed cells plus the target (3, 2) make a row of three at y 2, from x 2 to 4.
		GameMove move = new GameMove(p1, p2, new List<Point>() { new Point(2, 2), new Point(4, 2) });
		TutorialConfig config = new TutorialConfig();
		config.hintPosition = TutorialHintPosition.UpperEdge;
		config.textBlockDesign = TutorialTextBlockDesign.NoContinueButton;
		Tutorial tutorial = createMoveOverlay (Translation._("Activate the Bomb to see what it does."), move, config);

        tutorial.signalSkipTutorialClick.AddListener ( skip );
        tutorial.signalContinueTutorialClick.AddListener ( skip );

        showMoveOverlay ( tutorial, move );
    }


	private static void startTutorial(LevelScene scene) {
		LevelTutorial_FruitBomb tut = new LevelTutorial_FruitBomb(scene);
		tut.start();
    }
}
