/*
 * Keeps a timer label in sync with LifeManager's time-to-next signal while enabled. During
 * unlimited lives the time is formatted with formatTime; at full lives a translated "Full" is
 * shown; otherwise millisecondsToTime formats the time left.
 */
using UnityEngine;

namespace Sources.Economics.Lives.UI
{
	public class LivesTimerAutoupdate : MonoBehaviour
	{
		private string _full_text = null;

		public UILabel timerLabel;

		#region Mono Functions

		void OnEnable()
		{
			LifeManager.Instance.signalOnTimeToNextChanged.AddListener(updateTimer);
			updateTimer(LifeManager.Instance.timeToNext);
		}

		void OnDisable()
		{
			LifeManager.Instance.signalOnTimeToNextChanged.RemoveListener(updateTimer);
		}

		#endregion
		private void updateTimer(long time_to_next)
		{
			if(!timerLabel) {
				return;
			}

			string text = null;

			if(LifeManager.Instance.isUnlimitedLives()) {
				text = TimeFormatMS.formatTime(time_to_next);
			}
			else if(LifeManager.Instance.isFullLife()) {
				// The translation is looked up once and reused on later updates.
				if(_full_text == null) {
					_full_text = Translation._("Full");
				}
				text = _full_text;
			}
			else {
				text = TimeFormatMS.millisecondsToTime(time_to_next, false);
			}

			timerLabel.text = text;
		}
	}
}
