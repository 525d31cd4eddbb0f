/*
 * Keeps a life-count label in sync: it listens to LifeManager's count signal while enabled,
 * refreshes at once on enable, and shows ∞ instead of the number during unlimited lives.
 */
using UnityEngine;

namespace Sources.Economics.Lives.UI
{
	public class LivesQuantityAutoupdate : MonoBehaviour
	{
		public UILabel countLabel;

		#region Mono Functions

		void OnEnable()
		{
			LifeManager.Instance.signalOnLifeQuantityChanged.AddListener(updateCount);
			updateCount(LifeManager.Instance.lifeQuantity);
		}

		void OnDisable()
		{
			LifeManager.Instance.signalOnLifeQuantityChanged.RemoveListener(updateCount);
		}

		#endregion

		private void updateCount(int count)
		{
			// Unity's bool check treats an unassigned or destroyed label as false.
			if(!countLabel) {
				return;
			}

			if(LifeManager.Instance.isUnlimitedLives()) {
				countLabel.text = "∞";
			}
			else {
				countLabel.text = count.ToString();
			}
		}
	}
}
