/*
 * Two-step booster tutorial. step1 circles the booster button with an arrow, and step2 points at
 * board cell (0,4). A booster use and a finished board animation both call onAnimationEnd, which
 * moves from step 1 to step2 and from step 2 to passed. While it runs the booster is unlimited and
 * no_booster_tutorial is set; onEndAdditionalAction clears that flag on any end, including a skip.
 */
using System.Collections.Generic;
using Sources.Economics.Boosters;
using UnityEngine;
using UnityEngine.Events;

public class LevelTutorial_BoosterBomb : LevelTutorial
{
	private const string TutorialID = "9-Level";
	private const Booster BoosterID = Booster.Bomb;

	private LevelTutorial_BoosterBomb(LevelScene scene) : base(TutorialID, scene)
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
		// The step is read again in each branch. step2 sets it to 2, so the next booster use or
		// animation end passes the tutorial.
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
		// The lambda ignores which booster was used, so any booster use advances the steps. It is
		// added here rather than in start.
		level_scene.signalBoosterUsed.AddListener(new UnityAction<Booster>(booster => onAnimationEnd()));
		level_scene.panel.boosterPanel.makeBoosterUnlimited(BoosterID);
		level_scene.no_booster_tutorial = true;
		tutorial_status.startTutorial();

		Vector2 buttonPosition = getCenterPosition(level_scene.panel.boosterPanel.getBoosterButton(BoosterID).gameObject);
		TutorialConfig config = new TutorialConfig();
		config.hintPosition = TutorialHintPosition.Center;
		config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
		config.tutorialArrow = new TutorialArrowConfig
		{
			arrowAngle = 45f,
			arrowSize = 140f,
			arrowPosition = buttonPosition + Vector2.one * 110f
		};
		// Equal radii, so the clip region is 190 by 190 around the button centre.
		LevelTutorial.CircleConfig circle = LevelTutorial.CircleConfig.createOval(buttonPosition, new Vector2(95f, 95f));
		Tutorial tutorial = LevelTutorial.createCircleOverlayStatic(level_scene, level_scene.levelTutorialCircle, Translation._("This Shovel clears any Vegetable or Obstacle without spending a move."), circle, config);
		level_scene._animation.setHintInfo(null);
		level_scene.user_input.setOnlySwipePoints(new List<Point>());
		tutorial.signalSkipTutorialClick.AddListener(new UnityAction(skip));
		tutorial.signalContinueTutorialClick.AddListener(new UnityAction(skip));
		showMoveOverlay(tutorial, null);
	}

	private void step2()
	{
		tutorial_status.moveToStep(2);
		Point target = new Point(0, 4);
		List<Point> detonate = new List<Point>();
		detonate.Add(new Point(0, 2));
		detonate.Add(new Point(0, 3));
		detonate.Add(new Point(0, 5));
		detonate.Add(new Point(0, 6));
		// Swipe and destination are the same cell, so the highlight list holds (0,4) twice plus
		// the four cells above and below it in column 0.
		GameMove move = new GameMove(target, target, detonate, false, false, null);

		Vector2 targetPosition = getPointPosition(target);
		TutorialConfig config = new TutorialConfig();
		config.hintPosition = TutorialHintPosition.Top;
		config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
		config.tutorialArrow = new TutorialArrowConfig
		{
			arrowAngle = 45f,
			arrowSize = 140f,
			arrowPosition = targetPosition + Vector2.one * 65f
		};
		Tutorial tutorial = createMoveOverlay(Translation._("Now we can remove this chained piece with the help of Shovel!"), move, config);
		tutorial.signalSkipTutorialClick.AddListener(new UnityAction(skip));
		tutorial.signalContinueTutorialClick.AddListener(new UnityAction(skip));
		showMoveOverlay(tutorial, move);
	}

	protected override void onEndAdditionalAction()
	{
		level_scene.no_booster_tutorial = false;
	}

	private static void startTutorial(LevelScene scene)
	{
		LevelTutorial_BoosterBomb tutorial = new LevelTutorial_BoosterBomb(scene);
		tutorial.start();
	}

	public static LevelTutorialRunner Tutorial()
	{
		return new LevelTutorialRunner(startTutorial, null);
	}
}
