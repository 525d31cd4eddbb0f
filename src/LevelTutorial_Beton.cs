/*
 * Runs a one-step tutorial for wooden boxes. start blocks the UI, hides the overlay on any swipe
 * and finishes on the next board animation end; step1 then shows a fixed move that swaps (2,5)
 * with (3,5), detonates (2,3) and (2,4) and highlights (2,2). Because of the static shown flag,
 * IsTimeForTutorial is true only until the first run, and skip or continue clicks end the tutorial
 * early.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public class LevelTutorial_Beton : LevelTutorial
{
	private const string TutorialID = "14-Level";

	/// <summary>
	/// Static, so it outlives each LevelScene; nothing here resets it.
	/// </summary>
	private static bool shown = false;

	private LevelTutorial_Beton(LevelScene scene) : base(TutorialID, scene)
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
		// Nothing moves this tutorial past step 1, so the first finished animation before the end
		// marks it passed.
		if (!ended && tutorial_status.getStep() == 1)
		{
			passed();
		}
	}

	private void step1()
	{
		tutorial_status.startTutorial();
		Point swipe = new Point(2, 5);
		Point to = new Point(3, 5);
		List<Point> detonate = new List<Point>();
		detonate.Add(new Point(2, 3));
		detonate.Add(new Point(2, 4));
		List<Point> highlight = new List<Point>();
		highlight.Add(new Point(2, 2));
		GameMove move = new GameMove(swipe, to, detonate, false, true, highlight);

		TutorialConfig config = new TutorialConfig();
		config.hintPosition = TutorialHintPosition.Top;
		config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
		Tutorial tutorial = createMoveOverlay(Translation._("Make matches or explode super-vegetables near the Wooden Boxes to remove them."), move, config);
		tutorial.signalSkipTutorialClick.AddListener(new UnityAction(skip));
		tutorial.signalContinueTutorialClick.AddListener(new UnityAction(skip));
		showMoveOverlay(tutorial, move);
	}

	private static void startTutorial(LevelScene scene)
	{
		shown = true;
		LevelTutorial_Beton tutorial = new LevelTutorial_Beton(scene);
		tutorial.start();
	}

	public static LevelTutorialRunner Tutorial()
	{
		return new LevelTutorialRunner(startTutorial, IsTimeForTutorial);
	}

	private static bool IsTimeForTutorial(LevelScene scene)
	{
		return !shown;
	}
}
