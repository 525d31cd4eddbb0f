/*
 * Runs a one-step move tutorial. start blocks the UI, hides the overlay on any swipe and passes
 * the tutorial when a board animation finishes while still on step 1. step1 builds a move that
 * swaps (2,2) with (2,3) and detonates (3,2) and (4,2), with no extra highlight cells. Skip and
 * continue clicks both end it through skip.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public class LevelTutorial_BlackShell : LevelTutorial
{
	private const string TutorialID = "155-Level";

	private LevelTutorial_BlackShell(LevelScene scene) : base(TutorialID, scene)
	{
	}

	private void start()
	{
		level_scene.blockUI();
		level_scene.manager.signalSwipe.AddListener(new UnityAction(hideOverlay));
		level_scene._animation.signalAnimationFinished.AddListener(new UnityAction(onAnimationEnd));
		step1();
	}

	private void onAnimationEnd()
	{
		if (!ended && tutorial_status.getStep() == 1)
		{
			passed();
		}
	}

	private void step1()
	{
		tutorial_status.startTutorial();
		Point swipe = new Point(2, 2);
		Point to = new Point(2, 3);
		List<Point> detonate = new List<Point>();
		detonate.Add(new Point(3, 2));
		detonate.Add(new Point(4, 2));
		GameMove move = new GameMove(swipe, to, detonate, false, true, null);

		TutorialConfig config = new TutorialConfig();
		config.hintPosition = TutorialHintPosition.Top;
		config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
		Tutorial tutorial = createMoveOverlay(Translation._("Make a match 3 times one after another near the flower to collect the sunflower!"), move, config);
		tutorial.signalSkipTutorialClick.AddListener(new UnityAction(skip));
		tutorial.signalContinueTutorialClick.AddListener(new UnityAction(skip));
		showMoveOverlay(tutorial, move);
	}

	private static void startTutorial(LevelScene scene)
	{
		LevelTutorial_BlackShell tutorial = new LevelTutorial_BlackShell(scene);
		tutorial.start();
	}

	public static LevelTutorialRunner Tutorial()
	{
		// Gives no readiness check, unlike LevelTutorial_Beton's IsTimeForTutorial.
		return new LevelTutorialRunner(startTutorial, null);
	}
}
