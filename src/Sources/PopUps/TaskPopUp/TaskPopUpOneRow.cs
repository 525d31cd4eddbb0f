/*
 * One task row in the task popup. createRow chooses a button mode from the task's timer and a
 * left-part mode from whether it has several parts. Every button press reaches onClick, which
 * passes the row, task and timer to the popup's onDoClick. While a timer runs, the row listens to
 * the shared once-per-second signal to refresh the countdown and switches to the finished mode
 * when time runs out. Tween helpers fade the row in, fade it out and destroy it, or float a
 * minus-stars label.
 */
using System;
using Sources.DeveloperTools.StateLayout;
using Sources.World.Map.Config;
using Sources.World.Tasks;
using Sources.World.Tasks.Entities;
using UnityEngine;

namespace Sources.PopUps.TaskPopUp
{
	public class TaskPopUpOneRow : MonoBehaviour
	{
		[Header("Task PopUp Common config")] 
		public UI2DSprite taskIcon;

		[Header("Buttons")]
		public CandyLabel timerTitle;
		public CandyButton finishButtonforTimer;
		public CandyButton approveFinishForTimer;
		public CandyButton doItButton;

		[Header("Subtract Stars Animation config")]
		public UIWidget subtractStarsInfo;
		public CandyLabel subtractStarsLabel;
		
		[Header("Mode DescriptionSimple config")]
		public CandyLabel taskBigTitle;
		
		[Header("Mode DescriptionWithProgress config")]
		public CandyLabel taskShortTitle;
		public CandyLabel taskProgress;
		public UIProgressBar task_progress;
		
		[NonSerialized] public UTweenManager tween;
		
		public UTweenable node;

		[StateLayoutEnum]
		public enum ButtonMode
		{
			FinishWithTimer = 1,
			DoIt = 2,
			Done = 4,
			FinishWithTimerFinished = 5
		}
		
		[StateLayoutEnum]
		public enum LeftPartMode
		{
			DescriptionSimple = 0,
			DescriptionWithProgress = 1
		}
		
		public StateLayout buttonsLayout;
		public StateLayout leftPartLayout;

		/// <summary>
		/// Null for tasks without a timer; handed to the click handler as is, where null means
		/// paying stars.
		/// </summary>
		private TimerInfo taskTimerInfo = null;
		private SerTask task = null;

		public delegate void ClickHandler(TaskPopUpOneRow row, SerTask task, TimerInfo task_timer);

		public ClickHandler onDoClick;

		/// <summary>
		/// Invoked from eachSecond once the remaining time goes negative; its listener stops the
		/// ticking and switches the buttons.
		/// </summary>
		private readonly SignalVoid onTimerFinished = new SignalVoid();
		/// <summary>
		/// Guards the shared signal so this row's listener is added at most once and removed only
		/// when added.
		/// </summary>
		private bool isStartEachSecond;

		/// <summary>
		/// Expects tween and onDoClick to be set first. Each call adds button listeners again, so
		/// it is meant to run once per row.
		/// </summary>
		public void createRow(SerTask info)
		{
			task = info;

			taskTimerInfo = TaskManager.Instance.getTaskTimer(info);
			if (taskTimerInfo != null) {
				// A timer that has already ended goes straight to the free-finish mode.
				if (taskTimerInfo.finished) {
					onTaskTimerFinished();
				}
				else {
					buttonsLayout.setState(ButtonMode.FinishWithTimer);
					finishButtonforTimer.signalOnClick.AddListener(onCoinsFinishClick);
					finishButtonforTimer.setCoinsQuantity(taskTimerInfo.coinsToFinish);
					// Set now so the label shows the time before the first tick arrives.
					timerTitle.text = TimeFormatMS.formatTime(taskTimerInfo.getTimeTillEnd());

					startEachsecond();
					onTimerFinished.AddListener(() => {
						stopEachsecond();
						onTaskTimerFinished();
					});
				}
			}
			else {
				buttonsLayout.setState(ButtonMode.DoIt);
				doItButton.setCoinsQuantity(info.stars);
				doItButton.signalOnClick.AddListener(onClick);
			}

			if (task.isMultiPart) {
				leftPartLayout.setState(LeftPartMode.DescriptionWithProgress);
                taskShortTitle.text = Translation._(info.title);
				// Example: 2 of 5 parts shows "2 / 5" and sets the bar to 0.4.
				taskProgress.text = info.doneParts + " / " + info.totalParts;
				task_progress.value = (float)info.doneParts / (float)info.totalParts;
			}
			else {
				leftPartLayout.setState(LeftPartMode.DescriptionSimple);
                taskBigTitle.text = Translation._(info.title);
			}

        	taskIcon.sprite2D = MapConfig.Instance.tasks.getValue(info.icon);
		}

		public void onFreeFinishClick()
		{
			// Marking the timer finished first makes the popup's handler take the free continue
			// path instead of the paid speed-up.
			taskTimerInfo.finished = true;
			onClick();
		}

		public void onCoinsFinishClick()
		{
			onClick();
		}

		public void prepareToRemove()
		{
			buttonsLayout.setState(ButtonMode.Done);
		}

		/// <summary>
		/// Waits 0.3 s, fades to transparent over 0.5 s, then deactivates and destroys the row and
		/// calls callback; deactivation runs OnDisable, which drops the timer listener.
		/// </summary>
		public void removeTask(CallbackVoid callback)
		{
			tween.stopAllActions(node);
			tween.runAction(node,
				UTweenAction.DelayTime(0.3f)
					.then(UTweenAction.FadeToWidget(0.5f, 0))
					.then(UTweenAction.CallFunc(() => {
						gameObject.SetActive(false);
						NGUITools.Destroy(gameObject);
						callback();
					}))
			);
		}

		public void showArriveAnimation()
		{
			tween.stopAllActions(node);
			// Starts fully transparent and fades to opaque over one second.
			node.setAlphaWidget(0);
			tween.runAction(node,
				UTweenAction.FadeToWidget(1, 1)
			);
		}

		public void showSubtractStarsAnimation(CallbackVoid callback)
		{
			// Hides the do-it button and shows the cost as a negative, e.g. 3 stars shows "-3".
			// The label moves up by its own height over 0.7 s and fades out over 1 s, then
			// callback runs.
			int taskStars = task.stars;
			doItButton.gameObject.SetActive(false);
			subtractStarsInfo.gameObject.SetActive(true);
			UTweenable tweenInfo = subtractStarsInfo.gameObject.GetComponent<UTweenable>();
			subtractStarsLabel.text = (-taskStars).ToString();
			
			tween.stopAllActions(tweenInfo);
			tweenInfo.setAlphaWidget(1);
			tween.runAction(tweenInfo,
				UTweenAction.MoveBy(0.7f, new Vector2(0, subtractStarsInfo.height)));
			
			tween.runAction(tweenInfo,
					UTweenAction.FadeToWidget(1, 0)
						.then(UTweenAction.CallFunc(callback))
			);
		}

		private void onTaskTimerFinished()
		{
			buttonsLayout.setState(ButtonMode.FinishWithTimerFinished);
			approveFinishForTimer.signalOnClick.AddListener(onFreeFinishClick);
		}

		private void onClick()
		{
			if (onDoClick != null) {
				onDoClick(this, task, taskTimerInfo);
			}
		}

		private void OnDisable()
		{
			stopEachsecond();
		}

		private void eachSecond()
		{
			long ostaloSecs = taskTimerInfo.getTimeTillEnd();
			// Only a negative remaining time ends the timer; zero is still shown as formatted
			// time.
			if (ostaloSecs < 0) {
				onTimerFinished.Invoke();
			}
			else {
				timerTitle.text = TimeFormatMS.formatTime(ostaloSecs);
			}
		}

		private void stopEachsecond()
		{
			if (isStartEachSecond) {
				EachSecond.Instance.signalEachSecond.RemoveListener(eachSecond);
				isStartEachSecond = false;
			}
		}

		private void startEachsecond()
		{
			if (!isStartEachSecond) {
				EachSecond.Instance.signalEachSecond.AddListener(eachSecond);
				isStartEachSecond = true;
			}
		}
	}
}
