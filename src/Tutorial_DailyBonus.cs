/*
 * Points the player at the daily-bonus wheel button when they are about to enter a chosen level
 * during daily-bonus time. The runner check fails once the static AlreadyShown flag is set, which
 * happens as soon as the overlay appears, so within one app run the hint shows at most once. All
 * input except the wheel button is blocked; tapping it, skip or continue call onEnd.
 */
using UnityEngine;
using Sources.Platform;
using Sources;
using Sources.Economics.DailyBonus;
using System.Linq;
using Sources.common;
using Sources.Economics.Boosters.UI;
using Sources.PopUps.TaskPopUp;
using Sources.PopUps.LevelPopUp;
using Sources.PopUps.FarmFriendsPopUp;
using Sources.common.tutorial;
using Sources.common.tutorial.chooselevel;
using Sources.Builder.Tutorials;
using Sources.World.Map.MainCharacters;

public class Tutorial_DailyBonus
{
	private BlockGUI blockGUI;
	private CallbackVoid callback;
	private ChooseLevelScene scene;
	private GGButton button;
	private Tutorial tutorial;
	/// <summary>
	/// Static, so it is shared by all instances; nothing here saves it, so it resets with the app.
	/// </summary>
	private static bool AlreadyShown = false;

	private void onEnd()
	{
		if (tutorial != null)
		{
			tutorial.hide();
		}
		if (blockGUI != null)
		{
			blockGUI.unblockGUI();
		}
		if(button != null)
        {
			// The listener is removed so later wheel taps no longer reach this finished tutorial.
			button.signalOnClick.RemoveListener(onEnd);
			button = null;
        }
			
		// The callback is cleared before it is invoked, so a repeat onEnd does not call it twice.
		CallbackVoid done = callback;
		callback = null;
		scene = null;

		AlreadyShown = true;
		if (done != null)
			done();
	}

	private void onSkip()
    {
		onEnd();
	}

	private void start()
	{
		button = scene.wheelButton;
		Vector2 anchorPosition = LevelTutorial.getCenterPosition(scene, button.gameObject);
		blockGUI = new BlockGUI(scene.gameObject);
		blockGUI.ignoreLayer(button.gameObject);

		TutorialConfig config = new TutorialConfig();
		config.hintPosition = TutorialHintPosition.Center;
		config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
		// Arrow sits 120 right and 120 below the button centre; the circle has radius 100.
		config.tutorialArrow = new TutorialArrowConfig
		{
			arrowAngle = -45,
			arrowSize = 150,
			arrowPosition = anchorPosition + new Vector2(120, -120),
		};

		LevelTutorial.CircleConfig circle_config = LevelTutorial.CircleConfig.createCircle(anchorPosition, 100);

		tutorial = LevelTutorial.createCircleOverlayStatic(
			scene,
			scene.levelTutorialCircle,
			Translation._("Open the game every day to get prizes from the magic wheel!"),
			circle_config,
			config
		);
		tutorial.signalSkipTutorialClick.AddListener(onSkip);
		tutorial.signalContinueTutorialClick.AddListener(onSkip);

		button.signalOnClick.AddListener(onEnd);

		AlreadyShown = true;

	}

	private static void startTutorial(ChooseLevelScene scene, CallbackVoid callback)
	{
		Tutorial_DailyBonus new_tutorial = new Tutorial_DailyBonus();

		new_tutorial.scene = scene;
		new_tutorial.callback = callback;

		// start runs on the next frame, not during the runner call.
		EachSecond.onNextFrame(new_tutorial.start);
	}

	private static bool isTimeForTutorial(int next_level, int tutorial_level)
	{
		if (AlreadyShown)
			return false;

		/// Level - assert number of level
		if (next_level == tutorial_level)
		{
			/// Is daily bonus time?
			if (DailyBonusManager.Instance.isDailyBonusTime())
			{
				return true;
			}
		}

		return false;
	}

	/// Launch before level func
	public static ChooseTutorialRunner onBeforeLevel(int level)
	{
		return new ChooseTutorialRunner(
			delegate (ChooseLevelScene scene, CallbackVoid callback)
			{
				startTutorial(scene, callback);
			},
			delegate (int next_level_id)
			{
				return isTimeForTutorial(next_level_id, level);
			}
		);
	}
}
