/*
 * Shows the daily task list on the level-choice scene. Start reads the current day and active
 * tasks from TaskManager and builds one row per task. It adds a rewarded-video row when the last
 * level reached is 7 or more and the player and payments manager allow it. The saved
 * ShownTasksState links one opening to the next: tasks gone since last time fade out, new ones
 * fade in one by one, and Update eases the day progress bar up from the last shown percent. A row
 * click pays stars and starts the task, continues or speeds up a timed task, or opens the scene's
 * stars view; static entry points open the popup and wire its signals back to the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Transactions;
using Sources.Platform;
using Sources.Platform.Ads.Routes;
using Sources.Platform.Analytics;
using Sources.World.Map.Config;
using Sources.World.Tasks;
using Sources.World.Tasks.Entities;
using Sources.World.Tasks.UI;
using UnityEngine;

namespace Sources.PopUps.TaskPopUp
{
	public class TaskPopUp : PopUp
	{
		[Header("TaskPopUp config")] public UI2DSprite currentDayIcon;
		public CandyLabel currentDayTitle;
		public CandyLabel currentDayPercentage;
		public UIProgressBar currentDayPercentageProgress;
		public PlayButton playButton;
		public GameObject oneItemPrefab;
		public GameObject watchVidoItemPrefab;
		public UITable itemList;
		public UIPanel scrollView;
		public UTweenManager tween;
		public CandyLabel noTasksTitle;
		public Transform tutorialArrow;
		public AudioClip soundStartTask;
		public GameObject guiStars;
		public StarsQuantityAutoupdate starsQuantity;
		public StarFlyAnimation starFlyAnimation;
		public UIPanel animationZone;
		public UIWidget starStartHolder;

		public class Params
		{
			public bool showTutorialArrow;
			public CallbackVoid onUserInitiatedClose;
		}

		/// <summary>
		/// Set once a star payment starts, so later row or video clicks are ignored; nothing here
		/// resets it, since the popup hides once the task starts.
		/// </summary>
		private bool isClicksDisabled;

		/// <summary>
		/// Compared with LevelManager's last level id; below this no rewarded-video row is added.
		/// </summary>
		private const int _MIN_LEVEL_TO_SHOW_VIDEO = 7;

		private SerTaskDay day;
		private List<SerTask> tasks;

		/// <summary>
		/// Only init sets this, and onBeforeClose reads it, so the popup has to be opened through
		/// createPopUp.
		/// </summary>
		private Params _args;

		/// <summary>
		/// Called from createPopUp in the open callback, before the caller's own callback runs.
		/// </summary>
		private void init(Params args)
		{
			_args = args;

			if (args.showTutorialArrow) {
				tutorialArrow.gameObject.SetActive(true);
			} else {
				tutorialArrow.gameObject.SetActive(false);
			}
		}

		private void Start()
		{
			day = TaskManager.Instance.getCurrentDay();
			tasks = TaskManager.Instance.getActiveTasks();
			AnalyticsManager.Instance.logOpenTaskPopUp(tasks.Count, canDoTasks(tasks));

			title = Translation._("Tasks");

			// Removes any rows already under the table before new ones are built.
			NGUITools.DestroyChildren(itemList.transform);
			
			// The scroll view sits one depth above the popup and animationZone two above it, so
			// flying stars draw over the rows.
			scrollView.depth = myDepth + 1;

			// A null day means there is no current day: only the congratulation texts are shown,
			// and no task rows, video row or progress update are built.
			if (day != null) {
				currentDayTitle.text = Translation._("Day") + " " + day.dayId;
				currentDayIcon.sprite2D = MapConfig.Instance.tasks.getValue(day.dayIcon);
				showStartAnimations();
			}
			else {
				currentDayTitle.text = Translation._("Congratulations");
                noTasksTitle.text = Translation._("Congratulations. Looks like you have passed all the game levels. We will add new levels very soon.");
            }

			logTaskPopUpOpened(tasks);
			// Close analytics and the caller's close callback hang on this listener.
			signalOnClose.AddListener(onBeforeClose);
			animationZone.depth = myDepth + 2;
			// The star counter stays hidden until launchStarAnimation turns it on.
			guiStars.gameObject.SetActive(false);
		}

		/// <summary>
		/// Adds the video row under itemList with the shared tween manager and hooks its button;
		/// any exception is logged and gives null.
		/// </summary>
		private TaskPopUpOneRowRewarded showOneVideoTask()
		{
			TaskPopUpOneRowRewarded ret = null;

			try {
				GameObject item = NGUITools.AddChild(itemList.gameObject, watchVidoItemPrefab);
				ret = item.GetComponent<TaskPopUpOneRowRewarded>();
				ret.tween = tween;
				ret.buttonWatch.signalOnClick.AddListener(onWatchVideoClick);
			} catch (Exception e) {
				Debug.LogException(e);
			}

			return ret;
		}

		/// <summary>
		/// A zero delay adds the row at once without animation; a positive delay lets it arrive
		/// after the task row animations.
		/// </summary>
		private void showWatchVideo(float delay = 0)
		{
			if (Api.Instance.currentPlayer.allowRewardedVideo
				&& PaymentsManager.Instance.canShowRewardedVideoInTasksPopUp())
			{
				if (delay > 0) {
					showOneVideoTaskLater(delay);
				}
				else {
					showOneVideoTask();
					updateTaskList();
				}
			}
		}

		private void showOneVideoTaskLater(float delay)
		{
			// The callback checks hideStarted because the timer can fire after the popup has begun
			// hiding.
			EachSecond.waitSecondsInObject(this, delay, () => {
				if (!hideStarted) {
					TaskPopUpOneRowRewarded row = showOneVideoTask();
					if (row != null) {
						row.showArriveAnimation();
						updateTaskList();
					}
				}
			});
		}

		/// <summary>
		/// Instantiates a row from oneItemPrefab, hands it the shared tween manager and this
		/// popup's click handler, then fills it from the task; returns null if the child or
		/// component is missing or anything throws.
		/// </summary>
		private TaskPopUpOneRow showOneTask(SerTask task_info)
		{
			try {
				GameObject item = NGUITools.AddChild(itemList.gameObject, oneItemPrefab);
				if (item == null) {
					Debug.LogException(new Exception("showOneTask no prefab value"));
					return null;
				}

				TaskPopUpOneRow row = item.GetComponent<TaskPopUpOneRow>();
				if (row == null) {
					Debug.LogException(new Exception("TaskPopUpOneRow is missing"));
					return null;
				}

				row.tween = tween;
				row.onDoClick = onTaskDoClick;
				row.createRow(task_info);
				return row;
			} catch (Exception e) {
				Debug.LogException(e);
			}

			return null;
		}

		/// <summary>
		/// Needed after each row is added or removed, so the table lays the rows out again and the
		/// scroll panel refreshes.
		/// </summary>
		private void updateTaskList()
		{
			itemList.Reposition();
			scrollView.Refresh();
		}

		private void onWatchVideoClick()
		{
			if (isClicksDisabled) {
				return;
			}

			// The route's callback reopens a fresh task popup with default params if the active
			// scene is still a ChooseLevelScene.
			RewardedVideoMiniRoute.startRewardedVideoRoute(parentScene, () => {
				ChooseLevelScene scene = GameScene.activeScene as ChooseLevelScene;
				if (scene != null) {
					Params args = new Params();
					TaskPopUp.showTasksPopUp(args, scene);
				}
			});

			hideInitiated();
		}

		/// <summary>
		/// Compares the ids saved as visible last time with the tasks active now. Example: saved
		/// [1,2] and active [2,3] give simple=[3] (new) and interactive=[1] (gone), in the order
		/// 1,2,3. Task 1 is shown and removed after 0.3 s, which moves the delay to 1.8. Task 2 is
		/// shown at once. Task 3 arrives at 1.8 s, which moves the delay to 2.6. The saved state
		/// becomes [2,3].
		/// </summary>
		private void showStartAnimations()
		{
			ShownTasksState state = TaskManager.Instance.getShownTasksState();
			updateDayProgress(state);

			Dictionary<int, SerTask> visible_tasks = new Dictionary<int, SerTask>();
			List<int> tasks_to_wait_interactive = new List<int>();
			List<int> tasks_to_wait_simple = new List<int>();
			foreach (SerTask task in tasks) {
				visible_tasks[task.taskId] = task;
				if (!state.visibleTasks.Contains(task.taskId)) {
					tasks_to_wait_simple.Add(task.taskId);
				}
			}

			List<SerTask> sorted_tasks = new List<SerTask>();
			foreach (int task_id in state.visibleTasks) {
				if (!visible_tasks.ContainsKey(task_id)) {
					tasks_to_wait_interactive.Add(task_id);
					// Tasks that are no longer active are fetched by id so they can be shown once
					// more and then animated away.
					sorted_tasks.Add(TaskManager.Instance.getTaskById(task_id));
				}
				else {
					sorted_tasks.Add(visible_tasks[task_id]);
				}
			}

			// New tasks always go after the previously shown ones, so rows keep their old order.
			foreach (int task_id in tasks_to_wait_simple) {
				sorted_tasks.Add(visible_tasks[task_id]);
			}
			
			float delay = 0.3f;
			// Rebuilt in display order from here on; removed tasks are left out, so they won't
			// animate again next time.
			state.visibleTasks.Clear();
			foreach (SerTask task in sorted_tasks) {
				// Ids from the saved state that no longer resolve to a task are skipped.
				if (task == null) {
					continue;
				}

				int task_id = task.taskId;
				
				if (tasks_to_wait_simple.Contains(task_id)) {
					showOneTaskLater(task, delay);
					delay += 0.8f;
					state.visibleTasks.Add(task_id);
				}
				else {
					TaskPopUpOneRow row = showOneTask(task);
					if (row != null) {
						if (tasks_to_wait_interactive.Contains(task_id)) {
							removeTaskInteractive(row, delay);
							delay += 1.5f;
						}
						else {
							state.visibleTasks.Add(task_id);
						}
					}
				}
			}
			
			// Saved before any delayed animation runs, together with the day percent from
			// updateDayProgress, so the next opening starts from this state even if this popup
			// closes early.
			TaskManager.Instance.saveShownTasksState(state);

			bool nothing_changed = (tasks_to_wait_interactive.Count == 0) && (tasks_to_wait_simple.Count == 0); 
			showVideoIfNecessary(delay, nothing_changed);
		}

		/// <summary>
		/// When nothing changed, the video row appears at once without animation; otherwise it
		/// waits until the last task animation slot.
		/// </summary>
		private void showVideoIfNecessary(float delay, bool nothing_changed)
		{
			if (LevelManager.Instance.getLastLevelId() >= _MIN_LEVEL_TO_SHOW_VIDEO) {
				if (nothing_changed) {
					showWatchVideo();
				}
				else {
					showWatchVideo(delay);
				}
			}
		}

		/// <summary>
		/// Switches the row to Done mode at once, then after the delay fades and destroys it; the
		/// list is laid out again only if the popup is still open.
		/// </summary>
		private void removeTaskInteractive(TaskPopUpOneRow row, float delay)
		{
			if (row == null) {
				return;
			}

			row.prepareToRemove();

			EachSecond.waitSecondsInObject(this, delay, () => {
				if (!hideStarted) {
					row.removeTask(() => {
						if (!hideStarted) {
							updateTaskList();
						}
					});
				}
			});
		}

		private void showOneTaskLater(SerTask task, float delay)
		{
			EachSecond.waitSecondsInObject(this, delay, () => {
				if (!hideStarted) {
					TaskPopUpOneRow row = showOneTask(task);
					if (row != null) {
						row.showArriveAnimation();
						updateTaskList();
					}
				}
			});
		}

		/// <summary>
		/// Sums the star cost of the given tasks; an empty list gives 0.
		/// </summary>
		private static int getTasksStars(List<SerTask> tasks)
		{
			int ret = 0;
			foreach (SerTask task in tasks) {
				ret += task.stars;
			}

			return ret;
		}

		/// <summary>
		/// Progress is the done tasks' share of the day's stars. Example: tasks worth 2, 3 and 5
		/// with the first two done give 0.5; with a saved 0.2 the bar shows 20% and Update climbs
		/// it to 50%. The current value is written back to state for the next opening.
		/// </summary>
		public void updateDayProgress(ShownTasksState state)
		{
			float new_visible_day_percents = state.dayPercents;

			int tasks_total_stars = getTasksStars(day.tasks);
			int done_tasks_stars = getTasksStars(TaskManager.Instance.getDoneTasks(day.tasks));
			float percent = (float) done_tasks_stars / (float) tasks_total_stars;

			// A saved value above the current one is capped, so the bar jumps down instead of
			// animating.
			if (new_visible_day_percents > percent) {
				new_visible_day_percents = percent;
			}

			DayPercents = new_visible_day_percents;
			nextPercents = percent;
			state.dayPercents = percent;
		}

		/// <summary>
		/// The getter reads the bar itself, so the bar holds the animation's current position; the
		/// setter writes the rounded text, e.g. 0.456 shows as 46%.
		/// </summary>
		private float DayPercents
		{
			set {
				currentDayPercentage.text = Mathf.RoundToInt(value * 100) + "%";
				currentDayPercentageProgress.value = value;
			}

			get { return currentDayPercentageProgress.value; }
		}

		private void onTaskDoClick(TaskPopUpOneRow row, SerTask task, TimerInfo timer_info)
		{
			if (isClicksDisabled) {
				return;
			}
			
			// A row with a timer passes its TimerInfo: a finished timer continues for free, and a
			// running one goes to the paid speed-up.
			if (timer_info != null) {
				if (timer_info.finished) {
					continueTaskExecutionAfterTimer(task);
				} else {
					takeCoinsAndContinueTask(task, timer_info);
				}
			} else {
				if (TaskManager.Instance.canFinishTask(task)) {
					// Clicks are locked before the star animation, so no second task can start
					// while stars are flying.
					disableAllButtons();
					launchStarAnimation(row, task, () => {
						doTask(task);
					});
				}
				else {
					showNotEnoughStarsPopUp();
				}
			}
		}

		/// <summary>
		/// True as soon as any task can be finished now; an empty list gives false. Used only for
		/// analytics.
		/// </summary>
		private bool canDoTasks(List<SerTask> dayTasks)
		{
			foreach (SerTask task in dayTasks) {
				if (TaskManager.Instance.canFinishTask(task)) {
					return true;
				}
			}

			return false;
		}

		private void doTask(SerTask task)
		{
			// finishTask hides the popup before the start is logged and the sound plays.
			finishTask(task);
			logTaskStart(task);
			SoundManager.playEffect(soundStartTask);
		}

		private void disableAllButtons()
		{
			isClicksDisabled = true;
			hideOnBlackOverlayClick = false;
			popUpBackground.hideCloseButton();
			playButton.button.isEnabled = false;
		}

		/// <summary>
		/// Converts all points into animationZone's local space: start at starStartHolder, apex at
		/// the zone's origin, end at the row's button icon. Each star launch removes one star from
		/// the counter. When progress reaches 100 the row plays its minus-stars animation, whose
		/// end calls onFinish.
		/// </summary>
		private void launchStarAnimation(TaskPopUpOneRow row, SerTask task, CallbackVoid onFinish)
		{
			guiStars.gameObject.SetActive(true);
			UI2DSprite star_end_pos = row.doItButton.rightIconPlace;
			Vector2 star_start_pos = animationZone.transform.InverseTransformPoint(starStartHolder.transform.position);
			Vector2 star_max_pos = new Vector2(0, 0);
			Vector2 star_end_pos_v = animationZone.transform.InverseTransformPoint(star_end_pos.transform.position);

			Vector2 star_start_size = new Vector2(starStartHolder.width, starStartHolder.height);
			int start_pos_int = Mathf.RoundToInt(star_start_size.y);
			StarFlyAnimation.Params param = new StarFlyAnimation.Params {
				starsCount = task.stars,
				startPos = star_start_pos,
				startSize = start_pos_int,
				maxPos = star_max_pos,
				endPos = star_end_pos_v,
				endSize = star_end_pos.width,
				depth = animationZone.depth + 1,
				duration = 1f,
				pauseBetweenStars = 0.08f,
				pauseBetweenStarWays = 0.03f,
				starsWayPrecision = 0.04f,
				starsWaySize = 0.4f * star_start_size.y
			};

			starFlyAnimation.init(param);
			starFlyAnimation.signalOnPartOfStarsFinishedFlying.AddListener((int progressPercents) => {
				bool finish = progressPercents == 100;
				if (finish) {
					row.showSubtractStarsAnimation(onFinish);
				}
			});

			starFlyAnimation.signalOnStarStartFlying.AddListener((int starIndex) => {
				StartCoroutine(subtractStar());
			});

			starFlyAnimation.fly();
		}
		
		private IEnumerator subtractStar()
		{
			// Each decrement runs a moment after its star launches, through a coroutine rather
			// than inside the signal handler.
			yield return new WaitForSeconds(0.01f);
			subtractStarsOneTime();
			yield return new WaitForSeconds(0.01f);
		}
		
		private void subtractStarsOneTime()
		{
			starsQuantity.substractCount(1);
		}

		private void onBeforeClose()
		{
			// The caller's callback is deferred to the next frame rather than run inside the close
			// signal.
			if (_args.onUserInitiatedClose != null) {
				CallbackVoid callback = _args.onUserInitiatedClose;
				EachSecond.onNextFrame(callback);
			}

			AnalyticsManager.Instance.logCloseTaskPopUp(tasks.Count, canDoTasks(tasks));
		}

		private static void logTaskStart(SerTask task)
		{
			AnalyticsManager.Instance.logStartTask(task.taskId);

			// Task ids 1 through 9 each log a fixed first-session event; any other id logs one
			// only while the current day id is 2.
			if (task.taskId == 1) {
				FirstSession.logFirstSessionStep(FirstSessionEvent.Task1_Start);
			}
			else if (task.taskId == 2) {
				FirstSession.logFirstSessionStep(FirstSessionEvent.Task6_Start);
			}
			else if (task.taskId == 3) {
				FirstSession.logFirstSessionStep(FirstSessionEvent.Task2_Start);
			}
			else if (task.taskId == 4) {
				FirstSession.logFirstSessionStep(FirstSessionEvent.Task4_Start);
			}
			else if (task.taskId == 5) {
				FirstSession.logFirstSessionStep(FirstSessionEvent.Task5_Start);
			}
			else if (task.taskId == 6) {
				FirstSession.logFirstSessionStep(FirstSessionEvent.Task8_Start);
			}
			else if (task.taskId == 7) {
				FirstSession.logFirstSessionStep(FirstSessionEvent.Task7_Start);
			}
			else if (task.taskId == 8) {
				FirstSession.logFirstSessionStep(FirstSessionEvent.Task9_Start);
			}
			else if (task.taskId == 9) {
				FirstSession.logFirstSessionStep(FirstSessionEvent.Task3_Start);
			} else if (TaskManager.Instance.getCurrentDayId() == 2) {
				FirstSession.logFirstSessionStep(FirstSessionEvent.Task10_Start);
			}
		}

		/// <summary>
		/// Logs the first-session step only when the lowest-id active task has id 1.
		/// </summary>
		private static void logTaskPopUpOpened(List<SerTask> activeTasks)
		{
			SerTask task = getFirstTask(activeTasks);
			if (task != null && task.taskId == 1) {
				FirstSession.logFirstSessionStep(FirstSessionEvent.Task1_PopUpOpened);
			}
		}

		/// <summary>
		/// Returns the task with the smallest id, keeping the earlier one on ties; an empty
		/// sequence gives null.
		/// </summary>
		private static SerTask getFirstTask(IEnumerable<SerTask> tasks)
		{
			SerTask res = null;
			foreach (SerTask task in tasks) {
				if (res == null) {
					res = task;
				}
				else if (res.taskId > task.taskId) {
					res = task;
				}
			}

			return res;
		}

		private void finishTask(SerTask task)
		{
			// The callback logs finish analytics whatever success value it receives; the popup
			// hides at once without waiting for it.
			TaskManager.Instance.startTaskAnimation(task, (success) => {
				AnalyticsManager.Instance.logFinishTask(task.taskId);
				Debug.Log("Task done=" + success);
			});
			hide();
		}
		
		private void showNotEnoughStarsPopUp()
		{
			// Outside a ChooseLevelScene nothing happens and the popup stays open.
			ChooseLevelScene scene = GameScene.activeScene as ChooseLevelScene;
			if (scene != null) {
				hide();
				scene.onStarsClick();
			}
		}

		public void continueTaskExecutionAfterTimer(SerTask task)
		{
			TaskManager.Instance.continueTaskAnimation(task, (success) => { Debug.Log("Task done=" + success); });
			hide();
		}

		public void takeCoinsAndContinueTask(SerTask task, TimerInfo timer_info)
		{
			// Hides only when the speed-up reports success; otherwise the popup stays open.
			TaskManager.Instance.speedUpTask(task, timer_info, (success) => {
					if (success) {
						hide();
					}
				}
			);
		}
		
		/// <summary>
		/// Target for the progress bar; nextPercents_speed is the velocity that SmoothDamp carries
		/// between frames.
		/// </summary>
		private float nextPercents;
		private float nextPercents_speed;

		private void Update()
		{
			float current = DayPercents;
			// The bar only ever moves upward here, approaching the target with a 0.5 s smoothing
			// time.
			if (nextPercents > current) {
				DayPercents = Mathf.SmoothDamp(current, nextPercents, ref nextPercents_speed, 0.5f);
			}
		}
		
		public static void showTaskIcon(ChooseLevelScene scene)
		{       
			scene.taskIcon.createTaskIcon();
			// Each click on the task icon opens the popup with default params.
			scene.taskIcon.signalTaskIconClick.AddListener(() => {
				Params args = new Params();
				TaskPopUp.showTasksPopUp(args, scene);
			});
		}

		/// <summary>
		/// Tells the scene first. Once the popup is open, it refreshes the icon's attention mark
		/// and wires close to onTaskPopUpClosed(0). A level pick from the play button calls
		/// onTaskPopUpClosed with that level and then hides the popup.
		/// </summary>
		public static void showTasksPopUp(Params args, ChooseLevelScene scene)
		{
			scene.onTaskPopUpOpened();

			createPopUp(scene, args, popup => {
				scene.taskIcon.refreshTaskAttention();

				popup.signalOnClose.AddListener(() => {
					if (scene != null) {
						scene.onTaskPopUpClosed(0);
					}
				});

				popup.playButton.signalOnLevelClick.AddListener(level => {
					if (scene != null) {
						scene.onTaskPopUpClosed(level);
					}

					popup.hide();
				});
			});
		}
		
		private static void createPopUp(GameScene parent, Params args, Callback<TaskPopUp> callback)
		{
			openPopUp<TaskPopUp>(parent, "TaskPopUp", popup => {
				popup.init(args);
				callback(popup);
			});
		}
	}
}
