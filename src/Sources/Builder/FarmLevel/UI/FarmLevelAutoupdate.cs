/*
 * Keeps a label showing the current farm level, refreshing it on start, on enable and on every
 * level-change signal while enabled.
 */
using UnityEngine;

namespace Sources.Builder.FarmLevel.UI {
	public class FarmLevelAutoupdate : MonoBehaviour {
		public UILabel farmLevelLabel;

		/// <summary>
		/// Starts at -1 so the first update always writes the label, and later updates skip
		/// unchanged values.
		/// </summary>
		private int lastQuantity = -1;

		void Start() {
			updateCount(FarmLevelManager.Instance.farmLevel);
		}

		void OnEnable() {
			FarmLevelManager.Instance.signalOnFarmLevelChanged.AddListener(updateCount);
			updateCount(FarmLevelManager.Instance.farmLevel);
		}

		void OnDisable() {
			FarmLevelManager.Instance.signalOnFarmLevelChanged.RemoveListener(updateCount);
		}

		void updateCount(int count) {
			if (!farmLevelLabel)
				return;

			if (lastQuantity != count) {
				lastQuantity = count;
				farmLevelLabel.text = NumbersFormat.formatLongNumber(count);
			}
		}
	}
}
