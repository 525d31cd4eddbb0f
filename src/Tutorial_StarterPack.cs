/*
 * Points the player at the sale icon when a StarterPack sale is active and they are about to enter
 * a chosen level. The static AlreadyShown flag, set as soon as the overlay appears, keeps it to
 * one showing per app run, and all input except the icon is blocked until the icon, skip or
 * continue call onEnd.
 */
using UnityEngine;
using Sources.Platform;
using Sources;
using Sources.Economics.DailyBonus;
using Sources.common;
using Sources.Economics.Boosters.UI;
using Sources.PopUps.TaskPopUp;
using Sources.PopUps.LevelPopUp;
using Sources.PopUps.FarmFriendsPopUp;
using Sources.common.tutorial;
using Sources.common.tutorial.chooselevel;
using Sources.Builder.Tutorials;
using Sources.World.Map.MainCharacters;

public class Tutorial_StarterPack
{
	private BlockGUI blockGUI;
	private CallbackVoid callback;
	private ChooseLevelScene scene;
	/// <summary>
	/// Nothing here saves this flag, so it resets when the app restarts.
	/// </summary>
	private static bool AlreadyShown = false;
	private Tutorial tutorial;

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

		// The callback is taken and cleared before it is called, so it runs at most once.
		CallbackVoid done = callback;
		// The icon listener is removed while scene is still set, since scene is nulled just after.
		if (scene != null && scene.saleIcon != null)
		{
			scene.saleIcon.signalOnClick.RemoveListener(onEnd);
		}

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
		Sources.Economics.Sales.UI.SaleIcon buttom = scene.saleIcon;
		Vector2 anchorPosition = LevelTutorial.getCenterPosition(scene, buttom.gameObject);
		blockGUI = new BlockGUI(scene.gameObject);
		blockGUI.ignoreLayer(buttom.gameObject);
		

		TutorialConfig config = new TutorialConfig();
		config.hintPosition = TutorialHintPosition.Center;
		// Arrow 120 right and 120 below the icon centre; the oval is 120 by 150 around it.
		config.tutorialArrow = new TutorialArrowConfig
		{
			arrowAngle = -45,
			arrowSize = 150,
			arrowPosition = anchorPosition + new Vector2(120, -120),
		};
		config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;

		LevelTutorial.CircleConfig circle_config = LevelTutorial.CircleConfig.createOval(anchorPosition, new Vector2(120, 150));

		
		tutorial = LevelTutorial.createCircleOverlayStatic(
			scene,
			scene.levelTutorialCircle,
			Translation._("There is a special offer for you. Try it!"),
			circle_config,
			config
		);
		tutorial.signalSkipTutorialClick.AddListener(onSkip);
		tutorial.signalContinueTutorialClick.AddListener(onSkip);

		buttom.signalOnClick.AddListener(onEnd);

		AlreadyShown = true;

	}

	private static void startTutorial(ChooseLevelScene scene, CallbackVoid callback)
	{
		Tutorial_StarterPack new_tutorial = new Tutorial_StarterPack();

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
			/// Is sale active?
			if (Sources.Economics.Sales.SaleManager.Instance.isSaleActive("StarterPack"))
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
