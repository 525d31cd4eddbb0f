/*
 * Runs a two-step tutorial for the Stripes booster. Tutorial() wraps startTutorial in a
 * LevelTutorialRunner, and startTutorial builds an instance and calls start. start blocks the UI,
 * hooks swipes to hideOverlay and finished animations to onAnimationEnd, then shows step1. The
 * step counter in tutorial_status decides what onAnimationEnd does next. no_booster_tutorial stays
 * set from step1 until onEndAdditionalAction clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using Sources.Economics.Boosters;

//*******************************************
// Tutorial for Stripes booster
//*******************************************
public class LevelTutorial_BoosterStripes : LevelTutorial
{
	private const string TutorialID = "13-Level";
	private const Booster BoosterID = Booster.Stripes;

    public static LevelTutorialRunner Tutorial() { return new LevelTutorialRunner(startTutorial, null); }

	private LevelTutorial_BoosterStripes (LevelScene scene) : base (TutorialID, scene) {}
	
	private void start() {
		level_scene.blockUI();
		level_scene.manager.signalSwipe.AddListener( hideOverlay );
		level_scene._animation.signalAnimationFinished.AddListener( onAnimationEnd );

		step1(); 
	}
	
	/// <summary>
	/// Finished animations call this, and from step1 on so does booster use; the ended check stops
	/// either signal from re-running a step or calling passed() after the tutorial is over.
	/// </summary>
	private void onAnimationEnd() {
		if (!ended) {
			if (tutorial_status.getStep() == 1) step2();
				else if (tutorial_status.getStep() == 2) passed();
		}
	}


	private void step1() {
		// Using the booster drives the same handler as a finished animation, so it moves step 1 on
		// to step 2 and step 2 on to passed(); the lambda drops the Booster argument.
		level_scene.signalBoosterUsed.AddListener( (Booster b) => { onAnimationEnd(); });
		level_scene.panel.boosterPanel.makeBoosterUnlimited(Booster.Stripes);
		level_scene.no_booster_tutorial = true;
		tutorial_status.startTutorial();

		Vector2 center = getCenterPosition( level_scene.panel.boosterPanel.getBoosterButton(Booster.Stripes).gameObject );
		
		TutorialConfig config = new TutorialConfig();
		config.hintPosition = TutorialHintPosition.Center;
		config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
		// The arrow sits up and to the right of the button: a button center of (300, 200) puts it
		// at (410, 310).
		config.tutorialArrow = new TutorialArrowConfig() { arrowAngle = 45, arrowSize = 140, arrowPosition = center + Vector2.one * 110 };
		CircleConfig circle_config = CircleConfig.createOval(center, new Vector2(95 * 1, 95 * 1));
		Tutorial tutorial = createCircleOverlayStatic (level_scene,
			level_scene.levelTutorialCircle,
			Translation._("Use the Tractor to remove 1 arrow and 1 column of fruits or obstacles without spending a move."),
		circle_config, config);

		level_scene._animation.setHintInfo(null);
		level_scene.user_input.setOnlySwipePoints(new List<Point>());

		tutorial.signalSkipTutorialClick.AddListener ( skip );
		tutorial.signalContinueTutorialClick.AddListener ( skip );
		
		showMoveOverlay ( tutorial, null );
	}

	private void step2() {
		tutorial_status.moveToStep(2);
		Point p1 = new Point(1, 4);
		// Start and end are the same cell, so this move points at the single cell (1, 4) rather
		// than a swap between two cells.
		GameMove move = new GameMove(p1, p1, null, false, false);

		Vector2 point_pos = getPointPosition( p1 );
		TutorialConfig config = new TutorialConfig();
		config.hintPosition = TutorialHintPosition.Top;
		config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
		config.tutorialArrow = new TutorialArrowConfig() { arrowAngle = 45, arrowSize = 140, arrowPosition = point_pos + Vector2.one * 65 };
		Tutorial tutorial = createMoveOverlay (Translation._("Let's try here!"), move, config);

		tutorial.signalSkipTutorialClick.AddListener ( skip );
		tutorial.signalContinueTutorialClick.AddListener ( skip );
		
		showMoveOverlay ( tutorial, move );
	}



	override protected void onEndAdditionalAction() {
		level_scene.no_booster_tutorial = false;
	}
	
		
	private static void startTutorial(LevelScene scene) {
		LevelTutorial_BoosterStripes tut = new LevelTutorial_BoosterStripes(scene);
		tut.start();
	}
}
