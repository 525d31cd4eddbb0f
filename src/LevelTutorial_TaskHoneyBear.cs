/*
 * Runs a one-step tutorial. The UI is blocked and one scripted move is hinted. The first board
 * animation that finishes while the step is 1 ends it through passed(). Every swipe hides the
 * overlay, and skip and continue clicks both lead to skip().
 */
using Sources.Platform.Analytics;
using UnityEngine;
public class LevelTutorial_TaskHoneyBear : LevelTutorial
{
	private const string TutorialID = "16-Level";

	private LevelTutorial_TaskHoneyBear(LevelScene scene)
		: base("16-Level", scene)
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
		// The ended flag keeps passed() from running again on later animations.
		if (!ended && tutorial_status.getStep() == 1)
		{
			passed();
		}
	}

	private void step1()
	{
		tutorial_status.startTutorial();
		// The leading cells (2,5) and (2,4) are one row apart in column 2. The trailing list holds
		// the single cell (0,3).
		GameMove gameMove = new GameMove(new Point(2, 5), new Point(2, 4), new System.Collections.Generic.List<Point>
		{
			new Point(0, 4),
			new Point(1, 4)
		}, false, true, new System.Collections.Generic.List<Point>
		{
			new Point(0, 3)
		});
		TutorialConfig overlay_settings = new TutorialConfig
		{
			hintPosition = TutorialHintPosition.Bottom,
			textBlockDesign = TutorialTextBlockDesign.NoContinueButton
		};
		Tutorial tutorial = createMoveOverlay(Translation._("The Panda-mom has lost her small pandas. Help to find them."), gameMove, overlay_settings);
		tutorial.signalSkipTutorialClick.AddListener(skip);
		tutorial.signalContinueTutorialClick.AddListener(skip);
		showMoveOverlay(tutorial, gameMove);
	}

	private static void startTutorial(LevelScene scene)
	{
		LevelTutorial_TaskHoneyBear levelTutorial_TaskHoneyBear = new LevelTutorial_TaskHoneyBear(scene);
		levelTutorial_TaskHoneyBear.start();
	}

	public static LevelTutorialRunner Tutorial()
	{
		return new LevelTutorialRunner(startTutorial);
	}
}
