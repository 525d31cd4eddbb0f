/*
 * Teaches a starting booster on a chosen level: when the player is about to enter that level, owns
 * at least one of the booster and has not seen this lesson, it opens the level pop-up in tutorial
 * mode and circles the booster's button. A per-booster key marks the lesson as seen as soon as the
 * pop-up shows it, and again in onEnd. While the overlay is up only that button takes input;
 * clicking it, skip or continue end the tutorial.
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

public class StartingBoosters_Tutorial
{
	private BlockGUI blockGUI;
	private Sources.Economics.Boosters.Booster booster;
	private CallbackVoid callback;
	private LevelInfo level_info;
	private ChooseLevelScene scene;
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
		if (callback != null)
		{
			callback();
		}
		callback = null;
		scene = null;

		// Marks the lesson done even when it ended early, e.g. with no booster left or no pop-up
		// opened.
		KeyValue.writeInt(TutorialID(booster), 1);
	}

	private void onPopUpOpened(Sources.PopUps.LevelPopUp.LevelPopUp pop_up)
	{
		// Tutorial Is Showing

		/// First time before game
		// IF taken - 1
		// IF not - 0
		KeyValue.writeInt(TutorialID(booster), 1);

		/// Showing
		Sources.PopUps.LevelPopUp.StartingBoosterPanel starting_booster_panel = pop_up.startingBoosterPanel;
		if (starting_booster_panel != null)
		{
			// Clears every booster selection before pointing at this one.
			starting_booster_panel.uncheckAll();
			Sources.Economics.Boosters.UI.BoosterButton booster_btn = starting_booster_panel.getBoosterButton(booster);
			if (booster_btn != null)
			{
				blockGUI = new BlockGUI(scene.gameObject);
				// The pop-up's colliders are added to the same list, so unblockGUI later restores
				// both the scene and the pop-up.
				blockGUI.blockLayer(pop_up.gameObject);
				blockGUI.ignoreLayer(booster_btn.gameObject);
				// From here on onEnd finds no callback, so the runner's callback is not called
				// once the overlay is shown.
				callback = null;

				Vector2 anchorPosition = LevelTutorial.getCenterPosition(scene, booster_btn.gameObject);

				TutorialConfig config = new TutorialConfig();
				config.hintPosition = TutorialHintPosition.UpperEdge;
				config.textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight;
				// Arrow sits 100 units right and up of the button centre, e.g. anchor (0,0) gives
				// (100,100).
				config.tutorialArrow = new TutorialArrowConfig
				{
					arrowAngle = 45,
					arrowSize = 140,
					arrowPosition = anchorPosition + Vector2.one * 100,
				};

				LevelTutorial.CircleConfig circle_config = LevelTutorial.CircleConfig.createOval(anchorPosition, new Vector2(165, 150));

				string tutorialText = Sources.Economics.Boosters.BoosterManager.Instance.getBoosterDescription(booster).description;

				tutorial = LevelTutorial.createCircleOverlayStatic(
					pop_up,
					scene.levelTutorialCircle,
					tutorialText,
					circle_config,
					config
				);

				// The click signal carries the booster; only a click on the taught booster ends
				// the tutorial.
				booster_btn.signalOnClick.AddListener((Sources.Economics.Boosters.Booster arg0) =>
				{
					if (arg0 == booster)
					{
						onEnd();
					}
				});

				tutorial.signalContinueTutorialClick.AddListener(onEnd);
				tutorial.signalSkipTutorialClick.AddListener(onEnd);
			}
		}
	}

	private void start()
	{
		// if not enought boosters
		if (Sources.Economics.Boosters.BoosterManager.Instance.getBoosterQuantity(booster) == 0)
		{
			// No booster to teach: end at once, which still calls the callback and writes the key.
			onEnd();
			return;
		}

		Sources.PopUps.LevelPopUp.LevelPopUp.Params level_pop_up_params = new Sources.PopUps.LevelPopUp.LevelPopUp.Params();
		level_pop_up_params.tutorialMode = true;


		// try to show pop-up before level
		bool isOpen = scene.openLevelPopUp(level_info.levelId, level_pop_up_params, this.onPopUpOpened);
		// If the pop-up does not open, onEnd releases the runner.
		if (!isOpen)
		{
			onEnd();
		}
	}

	private static string TutorialID(Sources.Economics.Boosters.Booster booster)
	{
		// Key example: a booster whose enum value is 3 gives Tut-Starting-Booster-3.
		return "Tut-Starting-Booster-" + (int)booster;
	}

	private static bool isTimeForTutorial(int next_level, int tutorial_level, Sources.Economics.Boosters.Booster booster)
	{
		/// Level - assert number of level
		if (next_level == tutorial_level)
		{
			/// What level? (if level > max -> 0)
			LevelInfo level_info = LevelManager.Instance.getLevelById(tutorial_level);
			if (level_info == null)
			{
				return false;
			}

			/// Is boosters set?
			if (Sources.Economics.Boosters.BoosterManager.Instance.getBoosterQuantity(booster) == 0)
			{
				return false;
			}

			/// Tutorial done before?
			if (KeyValue.readInt(TutorialID(booster), 0) == 0)
			{
				return true;
			}
		}
		return false;
	}

	private static void startTutorial(ChooseLevelScene scene, Sources.Economics.Boosters.Booster booster, int level, CallbackVoid callback)
	{
		LevelInfo level_info = LevelManager.Instance.getLevelById(level);
		// Unknown level: the callback runs at once and no instance is made.
		if (level_info == null)
		{
			callback();
			return;
		}

		StartingBoosters_Tutorial new_tutorial = new StartingBoosters_Tutorial();
		new_tutorial.booster = booster;
		new_tutorial.callback = callback;
		new_tutorial.level_info = level_info;
		new_tutorial.scene = scene;

		new_tutorial.start();
	}

	/// Launch before level func
	public static ChooseTutorialRunner onBeforeLevel(int level, Sources.Economics.Boosters.Booster booster)
	{
		return new ChooseTutorialRunner(
			delegate(ChooseLevelScene scene, CallbackVoid callback)
			{
				startTutorial(scene, booster, level, callback);
			},
			delegate(int next_level_id)
			{
				return isTimeForTutorial(next_level_id, level, booster);
			}
		);
	}
}
