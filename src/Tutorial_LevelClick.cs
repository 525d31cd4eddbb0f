/*
 * Guides the first task and level start on the level-choice scene once the player has at least one
 * star and is about to enter a chosen level. After a dialog it blocks all but the task icon and
 * circles it; tapping the icon opens the tasks pop-up, and closing that pop-up, finishing a task
 * or skipping moves to a second overlay that blocks all but the play button. Tapping play, skip or
 * continue there calls onEnd, which clears overlays and hooks and calls the runner's callback
 * once. Each overlay is built in a coroutine started on the scene.
 */
using UnityEngine;
using Sources.Platform;
using System.Collections;
using System.Collections.Generic;
using Sources;
using Sources.Economics.DailyBonus;
using System.Linq;
using Sources.common;
using Sources.Economics.Boosters.UI;
using Sources.PopUps.TaskPopUp;
using Sources.PopUps.LevelPopUp;
using Sources.PopUps.FarmFriendsPopUp;
using System.Collections.Generic;
using Sources.common.tutorial;
using Sources.common.tutorial.chooselevel;
using Sources.Builder.Tutorials;
using Sources.World.Map.MainCharacters;

public class Tutorial_LevelClick
{
	private ChooseLevelScene scene;
	private Tutorial tutorial;
	private BlockGUI blockGUI;
	private CallbackVoid callback;

	private void onEnd()
	{
		// disableActiveTutorial runs before scene is nulled, since it clears the task icon hook
		// through scene.
		disableActiveTutorial();

		scene = null;
		if (callback != null)
		{
			CallbackVoid done = callback;
			callback = null;
			done();
		}
	}

	private void disableActiveTutorial()
	{
		WorldHerosController.isTurnedOff = false;

		clearOverlays();

		if (scene != null)
		{
			scene.taskIcon.hookOnClick = null;
		}
	}

	private void onTasksSkip()
	{
		disableActiveTutorial();

		this.showNextLevelTutorial();
	}

	private void onTaskPopUpClose()
	{
		this.showNextLevelTutorial();
	}

	private void onTaskFinished()
	{
		this.showNextLevelTutorial();
	}

	private void clearOverlays()
	{
		if (tutorial != null)
		{
			tutorial.hide();
			tutorial = null;
		}
		if (blockGUI != null)
		{
			blockGUI.unblockGUI();
			blockGUI = null;
		}
	}

	private static bool isTimeForTutorial(int next_level, int tutorial_level)
	{
		/// Level - assert number of level
		if (next_level == tutorial_level)
		{
			/// Do we have enough stars?
			if (Sources.World.Tasks.TaskManager.Instance.getStarsQuantity() >= 1.0f)
			{
				return true;
			}
		}

		return false;
	}

	private void showTasksPopUp()
	{
		// Overlay and input block are removed before the tasks pop-up opens.
		this.clearOverlays();
		ChooseLevelScene scene = this.scene;
		if (scene != null)
		{
			scene.noNextTaskPopUp = true;
		}
		// Closing the pop-up by the player leads to the play-button step.
		TaskPopUp.showTasksPopUp(new TaskPopUp.Params { showTutorialArrow = true, onUserInitiatedClose = this.onTaskPopUpClose }, this.scene);
	}

	private IEnumerator showLevelOverlay(Transform node)
	{
		// Bounds are measured only after two frames have passed.
		yield return 0;
		yield return 0;

		// get center of election
		UIWidget widget = node.gameObject.GetComponent<UIWidget>();
		Bounds bounds = widget.CalculateBounds(scene.transform);
		Vector2 center = new Vector2(bounds.center.x, bounds.center.y);
		// Half the widget width is the radius; the circle is 1.2 radii and the arrow sits 1.4
		// radii up-left, e.g. extents.x 50 gives circle 60 and arrow offset (-70, 70).
		float radius = bounds.extents.x;

		tutorial = LevelTutorial.createCircleOverlayStatic(
			scene,
			scene.levelTutorialCircle,
			Translation._("Let's click here to open the Level!"),
			LevelTutorial.CircleConfig.createCircle(center, radius * 1.2f),
			new TutorialConfig
			{
				hintPosition = TutorialHintPosition.Center,
				textBlockDesign = TutorialTextBlockDesign.WithContinueButton,
				tutorialArrow = new TutorialArrowConfig
				{
					arrowAngle = 135,
					arrowPosition = center + new Vector2(-1, 1) * radius * 1.4f,
					arrowSize = 200,
				},
			}
		);

		// Skip is hidden here, but its signal is still wired to onEnd.
		tutorial.content.skipButton.gameObject.SetActive(false);
		tutorial.signalSkipTutorialClick.AddListener(onEnd);
		tutorial.signalContinueTutorialClick.AddListener(onEnd);
		// The play button hook also ends the tutorial.
		scene.playButton.hookOnClick = onEnd;
		scene.hideTutorialArrows();
	}

	private IEnumerator showTasksOverlay(Transform node)
	{
		yield return 0;
		yield return 0;

		// get center of election
		UIWidget widget = node.gameObject.GetComponent<UIWidget>();
		Bounds bounds = widget.CalculateBounds(scene.transform);
		Vector2 center = new Vector2(bounds.center.x, bounds.center.y);
		// For the task icon: circle of 1.5 radii, arrow 1.9 radii up-right, e.g. extents.x 40
		// gives circle 60 and offset (76, 76).
		float radius = bounds.extents.x;

		tutorial = LevelTutorial.createCircleOverlayStatic(
			scene,
			scene.levelTutorialCircle,
			Translation._("Let's click here to view active tasks!"),
			LevelTutorial.CircleConfig.createCircle(center, radius * 1.5f),
			new TutorialConfig
			{
				hintPosition = TutorialHintPosition.UpperEdge,
				textBlockDesign = TutorialTextBlockDesign.NoContinueButtonRight,
				tutorialArrow = new TutorialArrowConfig
				{
					arrowAngle = 45,
					arrowPosition = center + Vector2.one * radius * 1.9f,
					arrowSize = 200,
				},
			}
		);


		// Skipping the tasks step goes on to the play-button step; continue ends everything.
		tutorial.signalSkipTutorialClick.AddListener(onTasksSkip);
		tutorial.signalContinueTutorialClick.AddListener(onEnd);
		scene.taskIcon.hookOnClick = showTasksPopUp;

		// Finishing a task also leads to the play-button step; the listener is removed there.
		scene.actionViewer.signalOnTaskFinished.AddListener(this.onTaskFinished);
	}

	// step 2
	private void showNextLevelTutorial()
	{
		// After onEnd scene is null, so late pop-up close or task signals do nothing.
		if (scene == null)
			return;

		scene.actionViewer.signalOnTaskFinished.RemoveListener(this.onTaskFinished);
		blockGUI = new BlockGUI(scene.gameObject);
		blockGUI.ignoreLayer(scene.playButton.gameObject);
		scene.StartCoroutine(showLevelOverlay(scene.playButton.transform));
	}

	private void showTasksButton()
	{
		// Map heroes are frozen here and released in disableActiveTutorial.
		WorldHerosController.isTurnedOff = true;
		blockGUI = new BlockGUI(scene.gameObject);
		blockGUI.ignoreLayer(scene.taskIcon.gameObject);

		scene.StartCoroutine(showTasksOverlay(scene.taskIcon.transform));

		// hide arrow from icon
		scene.taskIcon.arrow.gameObject.SetActive(false);

		Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Task1_HighlightTaskButton);
	}

	private void start()
	{
		Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Task1_StartDialog);
		// showTasksButton runs when this dialog ends.
		TutorialManager.showDialog(scene, "loc1-ticketoffice-sweepleaves", showTasksButton);
	}

	private static void startTutorial(ChooseLevelScene scene, CallbackVoid callback)
	{
		Tutorial_LevelClick new_tutorial = new Tutorial_LevelClick();

		new_tutorial.scene = scene;
		new_tutorial.callback = callback;

		EachSecond.onNextFrame(new_tutorial.start);
	}

	/// Launch before level func
	public static ChooseTutorialRunner onBeforeLevel(int level)
	{
		return new ChooseTutorialRunner(
			delegate(ChooseLevelScene scene, CallbackVoid callback)
			{
				startTutorial(scene, callback);
			},
			delegate(int next_level_id)
			{
				return isTimeForTutorial(next_level_id, level);
			}
		);
	}
}
