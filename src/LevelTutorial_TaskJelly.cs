using Sources.Platform.Analytics;
using UnityEngine;
/// <summary>
/// Runs a two-step tutorial that also feeds first-session analytics. Its swipe handler counts
/// moves, hides the overlay and logs an event on the first swipe. Step 1 shows one scripted move.
/// The animation after that move opens step 2, an oval spotlight on the aim place with an animated
/// continue button. The next animation ends the tutorial through passed().
/// </summary>
public class LevelTutorial_TaskJelly : LevelTutorial
{
	private const string TutorialID = "3-Level";

	/// <summary>
	/// Counts swipes since start; it is used only to detect the first one.
	/// </summary>
	private int movesMade;

	private LevelTutorial_TaskJelly(LevelScene scene)
		: base("3-Level", scene)
	{
	}

	private void start()
	{
		level_scene.blockUI();
		level_scene.manager.signalSwipe.AddListener(onSwipe);
		level_scene._animation.signalAnimationFinished.AddListener(onAnimationEnd);
		step1();
	}

	private void onSwipe()
	{
		movesMade++;
		hideOverlay();
		// Testing for equality rather than >= makes the log fire once, on swipe 1. Swipes 2, 3 and
		// later only raise the counter.
		if (movesMade == 1)
		{
			FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level3_Move1);
		}
	}

	private void onAnimationEnd()
	{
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
		GameMove gameMove = new GameMove(new Point(5, 5), new Point(5, 6), new System.Collections.Generic.List<Point>
		{
			new Point(3, 6),
			new Point(4, 6)
		}, false, true, null);
		TutorialConfig overlay_settings = new TutorialConfig
		{
			hintPosition = TutorialHintPosition.Bottom,
			textBlockDesign = TutorialTextBlockDesign.NoContinueButton
		};
		Tutorial tutorial = createMoveOverlay(Translation._("We should collect the grass for the farm's animal."), gameMove, overlay_settings);
		tutorial.signalSkipTutorialClick.AddListener(skip);
		tutorial.signalContinueTutorialClick.AddListener(skip);
		showMoveOverlay(tutorial, gameMove);
	}

	private void step2()
	{
		tutorial_status.moveToStep(2);
		// The oval is centred on the aim place object with a size of 180 by 200, so the spotlight
		// follows wherever the panel places that object.
		Tutorial tutorial = createCircleOverlay(Translation._("This cow needs some more pieces of grass!"), LevelTutorial.CircleConfig.createOval(getCenterPosition(level_scene.panel.aims.aimPlace.gameObject), new Vector2(180f, 200f)), new TutorialConfig
		{
			hintPosition = TutorialHintPosition.UpperEdge,
			textBlockDesign = TutorialTextBlockDesign.WithContinueButtonRight,
			skipOnBlackOverlayClick = true,
			animateContinueButton = true
		});
		tutorial.signalSkipTutorialClick.AddListener(skip);
		// Continue goes through onContinuePress, which only calls skip(), the same as the skip
		// click.
		tutorial.signalContinueTutorialClick.AddListener(onContinuePress);
		showMoveOverlay(tutorial, null);
	}

	private void onContinuePress()
	{
		skip();
	}

	private static void startTutorial(LevelScene scene)
	{
		LevelTutorial_TaskJelly levelTutorial_TaskJelly = new LevelTutorial_TaskJelly(scene);
		levelTutorial_TaskJelly.start();
	}

	public static LevelTutorialRunner Tutorial()
	{
		return new LevelTutorialRunner(startTutorial);
	}
}
