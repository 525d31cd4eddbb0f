using UnityEngine;
using Sources.Platform;
using Platform.FacebookAppEvents;
using Sources;
using Sources.PopUps.DailyBonus;
using Sources.UI.LevelGUI;
using Sources.PopUps.GameStartPopUps;
using Sources.World.DialogPopUp;
using Sources.Economics.UserProfile;
using Sources.Economics.Commodities;
using Sources.Economics.DailyBonus;
using Sources.Economics.MoneyConverter;
using Sources.UI.MainScreenGUI;
using Sources.PopUps.ShopPopUp;
using Sources.UIUtils;
using Sources.Platform.Share;
using Sources.PopUps.StateEconomyPopUp;
using Sources.World.Parser;
using Sources.World.Parser.MapStructures;
using Sources.World.Scene;
using Sources.PopUps.MasterClassPopUp.HintCategory;
using Sources.PopUps.MasterClassPopUp.GameBonusCategory;
using Ark;
using Sources.UI.Elements;
using System.Linq;
using Sources.common;
using Sources.common.fail.popups;
using Sources.common.fail;
using Sources.common.rating;
using Sources.PopUps.RatingGetStarted;
using Sources.common.gglocalizationstub;
using Sources.PopUps.ChooseLevel;
using Sources.Economics.Boosters.UI;
using Sources.PopUps.ShopPopUp.Def;
using Sources.PopUps.DailyTaskPopUp;
using Modules.general.pausemanager;
using Sources.PopUps.ActionListPopUp;
using static Sources.common.rating.RateChecker;
using Sources.PopUps.TaskPopUp;
using Sources.Economics.Stars;
using BalancerUtils;
using BalancerUtils.General;
using Sources.PopUps.LevelPopUp;
using Sources.PopUps.LevelPopUp.VisualUtils;
using Sources.PopUps.LevelPopUp.HugGrowUp;
using Sources.PopUps.WinPopUp;
using Sources.PopUps.LosePopUp;
using Sources.PopUps.WinPopUp.PrizeBoard;
using Sources.PopUps.WinPopUp.Stars;
using Sources.PopUps.WinPopUp.PrizeBoard.Cell;
using Sources.PopUps.WinPopUp.PoofTeriosGrowTeaching;
using Sources.PopUps.LevelPopUp.PigletCollect;
using Sources.PopUps.WinPopUp.BackLight;
using Sources.PopUps.WinPopUp.ProgressBarLight;
using Sources.PopUps.FarmFriendsPopUp;
using Sources.PopUps.GiftPopUp;
using Sources.common.camera.snapmnager;
using Sources.UI;
using Modules.CallaVel.Unity;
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
			button.signalOnClick.RemoveListener(onEnd);
			button = null;
        }
			
		callback = null;
		scene = null;

		AlreadyShown = true;
	}

	private void onSkip()
    {
		if (callback != null)
		{
			callback();
		}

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
