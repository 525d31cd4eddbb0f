/*
 * Guides the first level through one board move and then a circled view of the remaining animal
 * aims. start logs that the tutorial started, blocks the UI and hooks swipes and finished
 * animations. The animation of step1's move opens step2, and step2's Continue or Skip shows the
 * next move and ends the tutorial through skip. Swipes and finished animations for the first two
 * moves are logged as first-session steps.
 */
using UnityEngine;
using System.Collections.Generic;
using Sources.Platform.Analytics;

//*******************************************
// Show how to play, there are several moves.
//*******************************************
public class LevelTutorial_HowToPlay : LevelTutorial
{
	private const string TutorialID = "1-Level";

    public static LevelTutorialRunner Tutorial() { return new LevelTutorialRunner(startTutorial, null); }

    private LevelTutorial_HowToPlay (LevelScene scene) : base (TutorialID, scene) {}
    
    private void start() {
        FirstSession.logFirstSessionStep(FirstSessionEvent.Level1_TutorialStarted);
        level_scene.blockUI();
        level_scene.manager.signalSwipe.AddListener( onSwipe );
        level_scene._animation.signalAnimationFinished.AddListener( onAnimationEnd );

		step1(); 
    }

    private int movesMade;

    /// <summary>
    /// Logs only the first and second swipes; movesMade keeps counting past two without logging
    /// more.
    /// </summary>
    private void onSwipe() {
        movesMade++;
        hideOverlay();
        if (movesMade == 1) FirstSession.logFirstSessionStep(FirstSessionEvent.Level1_Move1_Made);
            else if (movesMade == 2) FirstSession.logFirstSessionStep(FirstSessionEvent.Level1_Move2_Made);
    }
    
    private void onAnimationEnd() {
        // This logging runs before the ended check, so it still fires for the first two moves even
        // after the tutorial has ended.
        if (movesMade == 1) FirstSession.logFirstSessionStep(FirstSessionEvent.Level1_Move1_AnimationFinished);
            else if (movesMade == 2) FirstSession.logFirstSessionStep(FirstSessionEvent.Level1_Move2_AnimationFinished);
        if (!ended) {
            if (tutorial_status.getStep() == 1) step2();
                else if (tutorial_status.getStep() == 2) passed();
        }
    }


	private void step1() {
		tutorial_status.startTutorial ();
		Point p1 = new Point(3, 6);
		Point p2 = new Point(3, 5);
		// With the target (3, 5), the listed cells make a row of three at y 5 from x 1 to 3.
		GameMove move = new GameMove(p1, p2, new List<Point>() { new Point(1, 5), new Point(2, 5) });
		Tutorial tutorial = createMoveOverlay (Translation._("Help me to collect this flowers for the animal!"), move, new TutorialConfig() { hintPosition = TutorialHintPosition.Bottom, textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight });
		
		tutorial.signalSkipTutorialClick.AddListener ( skip );
		tutorial.signalContinueTutorialClick.AddListener ( skip );
		
		showMoveOverlay ( tutorial, move );
	}
	
	private void step2() {
		tutorial_status.moveToStep(2);
		// The tall 200 by 400 oval frames the aims panel, and a click on the dark overlay counts
		// as a skip.
		Tutorial tutorial = createCircleOverlay (Translation._("There are 2 more hungry animals."), CircleConfig.createOval(getCenterPosition (level_scene.panel.aims.aimPlace.gameObject), new Vector2(200, 400)),
            new TutorialConfig() { hintPosition = TutorialHintPosition.Center, textBlockDesign = TutorialTextBlockDesign.WithContinueButtonRight, skipOnBlackOverlayClick = true, animateContinueButton = true } );
		tutorial.signalSkipTutorialClick.AddListener (onStep2Skip);
		tutorial.signalContinueTutorialClick.AddListener (onStep2Continue);
		
		showMoveOverlay ( tutorial, null );
	}

    /// <summary>
    /// Continue and Skip both call showNextMove before skip, so either way the next move is shown
    /// as the tutorial ends.
    /// </summary>
    private void onStep2Continue() {
        showNextMove();
        aimTutorialFinished();
    }

    private void onStep2Skip() {
        showNextMove();
        skip();
    }

    private void aimTutorialFinished() {
        skip();
    }

	private static void startTutorial(LevelScene scene) {
		LevelTutorial_HowToPlay tut = new LevelTutorial_HowToPlay(scene);
		tut.start();
    }
}
