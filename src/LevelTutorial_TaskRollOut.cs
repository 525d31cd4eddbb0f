/*
 * Runs a two-step tutorial. Step 1 highlights one scripted move. When its animation finishes, step
 * 2 spotlights the aim place with a continue button, and that overlay can also be dismissed by
 * clicking the dark background. The animation after that ends the tutorial through passed(). The
 * id given to the base is the class name string rather than a level label.
 */
using Sources.Platform.Analytics;
using UnityEngine;
public class LevelTutorial_TaskRollOut : LevelTutorial
{
	private const string TutorialID = "LevelTutorial_TaskRollOut";

	private LevelTutorial_TaskRollOut(LevelScene scene)
		: base("LevelTutorial_TaskRollOut", scene)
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
		// The handler acts only while not ended. Step 1 advances, step 2 completes, and other
		// values are ignored.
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
		// (3,5) and (3,6) are one row apart in column 3, and no trailing list is passed.
		GameMove gameMove = new GameMove(new Point(3, 5), new Point(3, 6), new System.Collections.Generic.List<Point>
		{
			new Point(1, 5),
			new Point(2, 5)
		}, false, true, null);
		TutorialConfig overlay_settings = new TutorialConfig
		{
			hintPosition = TutorialHintPosition.Bottom,
			textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight
		};
		Tutorial tutorial = createMoveOverlay(Translation._("Make a match with at least one piece sitting on Hay to lay more of it!"), gameMove, overlay_settings);
		tutorial.signalSkipTutorialClick.AddListener(skip);
		tutorial.signalContinueTutorialClick.AddListener(skip);
		showMoveOverlay(tutorial, gameMove);
	}

	private void step2()
	{
		tutorial_status.moveToStep(2);
		// Only this step sets skipOnBlackOverlayClick and animateContinueButton, and its hint is
		// centred.
		Tutorial tutorial = createCircleOverlay(Translation._("Roll out the hay on all the cells to feed the camel."), LevelTutorial.CircleConfig.createOval(getCenterPosition(level_scene.panel.aims.aimPlace.gameObject), new Vector2(180f, 200f)), new TutorialConfig
		{
			hintPosition = TutorialHintPosition.Center,
			textBlockDesign = TutorialTextBlockDesign.WithContinueButtonRight,
			skipOnBlackOverlayClick = true,
			animateContinueButton = true
		});
		tutorial.signalSkipTutorialClick.AddListener(skip);
		tutorial.signalContinueTutorialClick.AddListener(skip);
		showMoveOverlay(tutorial, null);
	}

	private static void startTutorial(LevelScene scene)
	{
		LevelTutorial_TaskRollOut levelTutorial_TaskRollOut = new LevelTutorial_TaskRollOut(scene);
		levelTutorial_TaskRollOut.start();
	}

	public static LevelTutorialRunner Tutorial()
	{
		return new LevelTutorialRunner(startTutorial);
	}
}
