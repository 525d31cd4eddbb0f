/*
 * Counts down to an end time in milliseconds and refreshes the label once a second while the
 * component is enabled. It raises signalOnTimeUp at most once for each startTimer call.
 */
using UnityEngine;

namespace Sources.Economics.Sales.UI
{
	public class BackwardTimer : MonoBehaviour
	{
		public CandyLabel timerLabel;
		private long endTime;
		private bool isTimeUpCalled;
		public readonly SignalVoid signalOnTimeUp = new SignalVoid();

		private void OnEnable()
		{
			EachSecond.Instance.signalEachSecond.AddListener(updateTimer);
		}

		private void OnDisable()
		{
			EachSecond.Instance.signalEachSecond.RemoveListener(updateTimer);
		}

		public void startTimer(long end_time)
		{
			endTime = end_time;
			isTimeUpCalled = false;
			updateTimer();
		}

		public bool isSet()
		{
			return (endTime != 0);
		}

		private void updateTimer()
		{
			// An endTime of 0 means no timer has been started, which is what isSet reports.
			if (!timerLabel || endTime == 0)
				return;

			long time = endTime - TimeUtilsMS.Now;
			if (time <= 0)
			{
				if (!isTimeUpCalled)
				{
					isTimeUpCalled = true;
					signalOnTimeUp.Invoke();
				}
				// Past the end, the label shows zero and does not go negative.
				time = 0;
			}
			timerLabel.text = TimeFormatMS.formatTime(time);
		}
	}
}
