/*
 * Runs a two-step level tutorial. The scene's UI is blocked, and the first step highlights one
 * scripted move. Each finished board animation advances the step counter in tutorial_status. After
 * step 1 an oval spotlight is shown, and the animation that follows it ends the tutorial through
 * passed(). The constructor is private, so the tutorial starts only through Tutorial(), which
 * hands startTutorial to a LevelTutorialRunner.
 */
using Sources.Platform.Analytics;
using UnityEngine;
public class LevelTutorial_TaskAnimals : LevelTutorial
{
	private const string TutorialID = "45-Level";

	private LevelTutorial_TaskAnimals(LevelScene scene)
		: base("45-Level", scene)
	{
	}

	private void start()
	{
		level_scene.blockUI();
		// Any swipe hides the current overlay, so the hint goes away as soon as the player moves.
		level_scene.manager.signalSwipe.AddListener(hideOverlay);
		level_scene._animation.signalAnimationFinished.AddListener(onAnimationEnd);
		step1();
	}

	private void onAnimationEnd()
	{
		// Once ended is set, late animation callbacks do nothing. Step 1 leads to step2, step 2
		// leads to passed(), and any other step value is ignored.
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
		// The two leading cells, (2,4) and (2,3), are one row apart in column 2. The trailing list
		// names eight cells, all in column 3.
		GameMove gameMove = new GameMove(new Point(2, 4), new Point(2, 3), new System.Collections.Generic.List<Point>
		{
			new Point(1, 3),
			new Point(3, 3)
		}, false, true, new System.Collections.Generic.List<Point>
		{
			new Point(3, 8),
			new Point(3, 7),
			new Point(3, 6),
			new Point(3, 4),
			new Point(3, 5),
			new Point(3, 2),
			new Point(3, 1),
			new Point(3, 0)
		});
		TutorialConfig overlay_settings = new TutorialConfig
		{
			hintPosition = TutorialHintPosition.Top,
			textBlockDesign = TutorialTextBlockDesign.NoContinueButton
		};
		Tutorial tutorial = createMoveOverlay(Translation._("You should move animal down to the ball"), gameMove, overlay_settings);
		tutorial.signalSkipTutorialClick.AddListener(skip);
		tutorial.signalContinueTutorialClick.AddListener(skip);
		showMoveOverlay(tutorial, gameMove);
	}

	private void step2()
	{
		tutorial_status.moveToStep(2);
		TutorialConfig overlay_settings = new TutorialConfig
		{
			hintPosition = TutorialHintPosition.Bottom,
			textBlockDesign = TutorialTextBlockDesign.WithContinueButton
		};
		// The oval is centred on cell (4,8) and sized 170 by 200.
		LevelTutorial.CircleConfig config = LevelTutorial.CircleConfig.createOval(getPointPosition(new Point(4, 8)), new Vector2(170f, 200f));
		Tutorial tutorial = LevelTutorial.createCircleOverlayStatic(level_scene, level_scene.levelTutorialCircle, Translation._("There are some more animals! You should move all them down!"), config, overlay_settings);
		tutorial.signalSkipTutorialClick.AddListener(skip);
		tutorial.signalContinueTutorialClick.AddListener(skip);
		showMoveOverlay(tutorial, null);
	}

	private static void startTutorial(LevelScene scene)
	{
		LevelTutorial_TaskAnimals levelTutorial_TaskAnimals = new LevelTutorial_TaskAnimals(scene);
		levelTutorial_TaskAnimals.start();
	}

	public static LevelTutorialRunner Tutorial()
	{
		return new LevelTutorialRunner(startTutorial);
	}
}
