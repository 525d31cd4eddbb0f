/*
 * Runs a one-step tutorial. The UI is blocked and one scripted move is highlighted. The first
 * board animation that finishes while the step is 1 ends it through passed(). Every swipe hides
 * the overlay, and skip and continue clicks both call skip().
 */
using Sources.Platform.Analytics;
using UnityEngine;
public class LevelTutorial_TaskFindUnder : LevelTutorial
{
	private const string TutorialID = "19-Level";

	private LevelTutorial_TaskFindUnder(LevelScene scene)
		: base("19-Level", scene)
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
		// Once ended is set, no further animation can call passed() again.
		if (!ended && tutorial_status.getStep() == 1)
		{
			passed();
		}
	}

	private void step1()
	{
		tutorial_status.startTutorial();
		// The leading cells (0,2) and (1,2) are one column apart in row 2. The trailing list holds
		// only (1,1), directly above (1,2) in column 1.
		GameMove gameMove = new GameMove(new Point(0, 2), new Point(1, 2), new System.Collections.Generic.List<Point>
		{
			new Point(1, 3),
			new Point(1, 4)
		}, false, true, new System.Collections.Generic.List<Point>
		{
			new Point(1, 1)
		});
		TutorialConfig overlay_settings = new TutorialConfig
		{
			hintPosition = TutorialHintPosition.Top,
			textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight
		};
		Tutorial tutorial = createMoveOverlay(Translation._("The Easter Bunny lost some colorful eggs at the Farm. Help to find them."), gameMove, overlay_settings);
		tutorial.signalSkipTutorialClick.AddListener(skip);
		tutorial.signalContinueTutorialClick.AddListener(skip);
		showMoveOverlay(tutorial, gameMove);
	}

	private static void startTutorial(LevelScene scene)
	{
		LevelTutorial_TaskFindUnder levelTutorial_TaskFindUnder = new LevelTutorial_TaskFindUnder(scene);
		levelTutorial_TaskFindUnder.start();
	}

	public static LevelTutorialRunner Tutorial()
	{
		return new LevelTutorialRunner(startTutorial);
	}
}
