/*
 * Shows one profile's level, coins and crystals from a MergeProfileDiff and, when its load button
 * is clicked, sends that same diff through signalOnLoadClick.
 */
using Sources.Platform.Social;
using UnityEngine;

namespace Sources.PopUps.MergeProfilesPopUp
{
	public class MergeProfileInfoViewer : MonoBehaviour
	{
		private MergeProfileDiff diff;

		public CandyLabel labelLevels;

		public CandyLabel labelCoins;

		public CandyLabel labelCrystals;

		public CandyButton buttonLoad;

		public Signal<MergeProfileDiff> signalOnLoadClick = new Signal<MergeProfileDiff>();

		public void init(MergeProfileDiff newDiff)
		{
			diff = newDiff;
			labelLevels.text = diff.level.ToString();
			labelCoins.text = diff.coins.ToString();
			labelCrystals.text = diff.crystals.ToString();
			buttonLoad.signalOnClick.AddListener(onClick);
		}

		/// <summary>
		/// Sends the diff stored by the latest init call.
		/// </summary>
		private void onClick()
		{
			signalOnLoadClick.Invoke(diff);
		}
	}
}
