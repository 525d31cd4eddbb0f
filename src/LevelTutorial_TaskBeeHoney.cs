/*
 * Runs a two-step level tutorial in which each step highlights one scripted move around the same
 * pair of cells. Each finished board animation moves the step counter on, first to step2 and then
 * to passed(). The UI is blocked at start, and every swipe hides the visible overlay. In both
 * steps, skip and continue clicks both call skip().
 */
using Sources.Platform.Analytics;
using UnityEngine;
public class LevelTutorial_TaskBeeHoney : LevelTutorial
{
	private const string TutorialID = "24-Level";

	private LevelTutorial_TaskBeeHoney(LevelScene scene)
		: base("24-Level", scene)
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
		// Step values other than 1 and 2 fall through and do nothing.
		if (!ended)
		{
			if (tutorial_status.getStep() == 1)
			{
				step2();
			}
			else if (tutorial_status.getStep() == 2)
			{
				passed();
			}
		}
	}

	private void step1()
	{
		tutorial_status.startTutorial();
		// Step 1 pairs (1,3) with (1,4), and step2 pairs (1,5) with (1,4). The two moves therefore
		// come from opposite rows into the same cell (1,4), with (0,4) and (2,4) listed in both.
		GameMove gameMove = new GameMove(new Point(1, 3), new Point(1, 4), new System.Collections.Generic.List<Point>
		{
			new Point(0, 4),
			new Point(2, 4)
		}, false, true, null);
		TutorialConfig overlay_settings = new TutorialConfig
		{
			hintPosition = TutorialHintPosition.Top,
			textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight
		};
		Tutorial tutorial = createMoveOverlay(Translation._("This animal eats only cheese. Let's convert 3 bottles of milk to cheese."), gameMove, overlay_settings);
		tutorial.signalSkipTutorialClick.AddListener(skip);
		tutorial.signalContinueTutorialClick.AddListener(skip);
		showMoveOverlay(tutorial, gameMove);
	}

	private void step2()
	{
		tutorial_status.moveToStep(2);
		GameMove gameMove = new GameMove(new Point(1, 5), new Point(1, 4), new System.Collections.Generic.List<Point>
		{
			new Point(0, 4),
			new Point(2, 4)
		}, false, true, null);
		TutorialConfig overlay_settings = new TutorialConfig
		{
			hintPosition = TutorialHintPosition.Bottom,
			textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight
		};
		Tutorial tutorial = createMoveOverlay(Translation._("Now you can collect the cheese for the animal."), gameMove, overlay_settings);
		tutorial.signalSkipTutorialClick.AddListener(skip);
		tutorial.signalContinueTutorialClick.AddListener(skip);
		showMoveOverlay(tutorial, gameMove);
	}

	private static void startTutorial(LevelScene scene)
	{
		LevelTutorial_TaskBeeHoney levelTutorial_TaskBeeHoney = new LevelTutorial_TaskBeeHoney(scene);
		levelTutorial_TaskBeeHoney.start();
	}

	public static LevelTutorialRunner Tutorial()
	{
		return new LevelTutorialRunner(startTutorial);
	}
}
