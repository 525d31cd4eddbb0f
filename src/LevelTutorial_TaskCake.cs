/*
 * Runs a one-step tutorial. After blocking the scene's UI it shows the hint for one scripted move.
 * The first board animation that finishes while the step is 1 ends it through passed(). Every
 * swipe hides the overlay, and skip and continue clicks both lead to skip().
 */
using Sources.Platform.Analytics;
using UnityEngine;
public class LevelTutorial_TaskCake : LevelTutorial
{
	private const string TutorialID = "7-Level";

	private LevelTutorial_TaskCake(LevelScene scene)
		: base("7-Level", scene)
	{
	}

	private void start()
	{
		level_scene.blockUI();
		level_scene.manager.signalSwipe.AddListener(hideOverlay);
		level_scene._animation.signalAnimationFinished.AddListener(onAnimationEnd);
		step1();
	}

	private void onAnimationEnd()
	{
		// The ended check stops later animations from calling passed() again once the tutorial is
		// over.
		if (!ended && tutorial_status.getStep() == 1)
		{
			passed();
		}
	}

	private void step1()
	{
		tutorial_status.startTutorial();
		// Cells (2,6) and (2,5) sit one row apart in column 2. The trailing list names the three
		// cells of row 4, from column 1 to column 3.
		GameMove gameMove = new GameMove(new Point(2, 6), new Point(2, 5), new System.Collections.Generic.List<Point>
		{
			new Point(1, 5),
			new Point(3, 5)
		}, false, true, new System.Collections.Generic.List<Point>
		{
			new Point(1, 4),
			new Point(2, 4),
			new Point(3, 4)
		});
		TutorialConfig overlay_settings = new TutorialConfig
		{
			hintPosition = TutorialHintPosition.Bottom,
			textBlockDesign = TutorialTextBlockDesign.NoContinueButton
		};
		Tutorial tutorial = createMoveOverlay(Translation._("We need a ship for our trip! Let's collect all the ships!"), gameMove, overlay_settings);
		tutorial.signalSkipTutorialClick.AddListener(skip);
		tutorial.signalContinueTutorialClick.AddListener(skip);
		showMoveOverlay(tutorial, gameMove);
	}

	private static void startTutorial(LevelScene scene)
	{
		LevelTutorial_TaskCake levelTutorial_TaskCake = new LevelTutorial_TaskCake(scene);
		levelTutorial_TaskCake.start();
	}

	public static LevelTutorialRunner Tutorial()
	{
		return new LevelTutorialRunner(startTutorial);
	}
}
