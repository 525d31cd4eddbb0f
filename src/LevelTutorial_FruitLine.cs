/*
 * Teaches line matches in two guided moves. start logs that the level opened, blocks the UI and
 * hooks swipes and finished animations. The animation of step1's move leads to step2, and step2's
 * finished animation calls passed(). Each overlay offers skip and continue, and both are wired to
 * skip.
 */
using UnityEngine;
using System.Collections.Generic;
using Sources.Platform.Analytics;

//*******************************************
// Tutorial for fruit line
//*******************************************
public class LevelTutorial_FruitLine : LevelTutorial
{
	private const string TutorialID = "2-Level";

    public static LevelTutorialRunner Tutorial() { return new LevelTutorialRunner(startTutorial, null); }

    private LevelTutorial_FruitLine (LevelScene scene) : base (TutorialID, scene) {}
    
    private void start() {
        FirstSession.logFirstSessionStep(FirstSessionEvent.Level2_LevelOpened);
        level_scene.blockUI();
        level_scene.manager.signalSwipe.AddListener( onSwipe );
        level_scene._animation.signalAnimationFinished.AddListener( onAnimationEnd );

		step1(); 
    }

    /// <summary>
    /// Counts swipes so that only the first one is logged as a first-session event.
    /// </summary>
    private int movesMade;

    private void onSwipe() {
        movesMade++;
        hideOverlay();
        if (movesMade == 1) FirstSession.logFirstSessionStep(FirstSessionEvent.Level2_Move1);
    }
    
    private void onAnimationEnd() {
        // The ended check keeps animations that finish after the tutorial is over from reopening a
        // step.
        if (!ended) {
            if (tutorial_status.getStep() == 1) step2();
                else if (tutorial_status.getStep() == 2) passed();
        }
    }


	private void step1() {
		tutorial_status.startTutorial ();
		Point p1 = new Point(2, 3);
		Point p2 = new Point(2, 2);
		// With the target (2, 2), the listed cells make four in row 2 from x 0 to 3, the four
		// vegetables the text mentions.
		GameMove move = new GameMove(p1, p2, new List<Point>() { new Point(0, 2), new Point(1, 2), new Point(3, 2) });
		TutorialConfig config = new TutorialConfig();
		config.hintPosition = TutorialHintPosition.UpperEdge;
		config.textBlockDesign = TutorialTextBlockDesign.NoContinueButton;
		Tutorial tutorial = createMoveOverlay (Translation._("Let's connect these 4 vegetables together."), move, config);
		
		tutorial.signalSkipTutorialClick.AddListener ( skip );
		tutorial.signalContinueTutorialClick.AddListener ( skip );
		
		showMoveOverlay ( tutorial, move );
	}
	
	private void step2() {
		tutorial_status.moveToStep(2);
		Point p1 = new Point(3, 1);
		Point p2 = new Point(2, 1);
		// With the target (2, 1), the listed cells form column 2 from y 0 to 2, a match of three.
		GameMove move = new GameMove(p1, p2, new List<Point>() { new Point(2, 0), new Point(2, 2) });
		TutorialConfig config = new TutorialConfig();
		config.hintPosition = TutorialHintPosition.UpperEdge;
		config.textBlockDesign = TutorialTextBlockDesign.NoContinueButton;
		Tutorial tutorial = createMoveOverlay (Translation._("Wow! We have created something special! Let's activate this striped vegetable."), move, config);

        tutorial.signalSkipTutorialClick.AddListener ( skip );
        tutorial.signalContinueTutorialClick.AddListener ( skip );

        showMoveOverlay ( tutorial, move );
    }


	private static void startTutorial(LevelScene scene) {
		LevelTutorial_FruitLine tut = new LevelTutorial_FruitLine(scene);
		tut.start();
    }
}
