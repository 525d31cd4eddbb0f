/*
 * Runs a one-step tutorial. The UI is blocked and one scripted move is hinted. The first board
 * animation that finishes at step 1 ends it through passed(). Every swipe hides the overlay, and
 * skip and continue clicks both call skip().
 */
using Sources.Platform.Analytics;
using UnityEngine;
public class LevelTutorial_TasksShell : LevelTutorial
{
	private const string TutorialID = "11-Level";

	private LevelTutorial_TasksShell(LevelScene scene)
		: base("11-Level", scene)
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
		// The ended check stops passed() from firing again on later animations.
		if (!ended && tutorial_status.getStep() == 1)
		{
			passed();
		}
	}

	private void step1()
	{
		tutorial_status.startTutorial();
		// The leading cells (2,2) and (2,3) are one row apart in column 2. The trailing list names
		// (2,1) and (3,2).
		GameMove gameMove = new GameMove(new Point(2, 2), new Point(2, 3), new System.Collections.Generic.List<Point>
		{
			new Point(0, 2),
			new Point(1, 2)
		}, false, true, new System.Collections.Generic.List<Point>
		{
			new Point(2, 1),
			new Point(3, 2)
		});
		TutorialConfig overlay_settings = new TutorialConfig
		{
			hintPosition = TutorialHintPosition.Top,
			textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight
		};
		Tutorial tutorial = createMoveOverlay(Translation._("Collect the small chickens by making matches next to them."), gameMove, overlay_settings);
		tutorial.signalSkipTutorialClick.AddListener(skip);
		tutorial.signalContinueTutorialClick.AddListener(skip);
		showMoveOverlay(tutorial, gameMove);
	}

	private static void startTutorial(LevelScene scene)
	{
		LevelTutorial_TasksShell levelTutorial_TasksShell = new LevelTutorial_TasksShell(scene);
		levelTutorial_TasksShell.start();
	}

	public static LevelTutorialRunner Tutorial()
	{
		return new LevelTutorialRunner(startTutorial);
	}
}
