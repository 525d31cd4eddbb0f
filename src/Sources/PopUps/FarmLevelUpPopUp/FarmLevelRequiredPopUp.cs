/*
 * A popup telling the player which farm level is required. createPopUp opens the prefab. init then
 * sets the translated title and a label with the level number, and wires OK to close the popup.
 */
using System.Collections.Generic;
using Sources.DeveloperTools.StateLayout;
using UnityEngine;

namespace Sources.PopUps.FarmLevelUpPopUp {
	public class FarmLevelRequiredPopUp : PopUp {
		public class Params {
			public int levelId;
		}

		//config
		[Header("PurchasePopUp config")]
		public GGButton okButton;
		public CandyLabel requiredLevelLabel;

		// Use this for initialization
		void init(Params myParams) {
			title = Translation._("Farm Level");
			var levelNumber = myParams.levelId;
			// Example: levelId 5 fills {count} with "5" in the translated "Required Farm Level
			// {count}".
			requiredLevelLabel.text = Translation._("Required Farm Level {count}", new Dictionary<string, string>() {{"count", levelNumber.ToString()}});
			okButton.signalOnClick.AddListener(onOkButtonClick);
		}

		private void onOkButtonClick() {
			hideInitiated();
		}

		public static void createPopUp(GameScene parent, Params myParams, PopUp.Callback<FarmLevelRequiredPopUp> callback) {
			// init runs before the caller's callback, so the label is already set when the caller
			// gets the popup.
			openPopUp(parent, "FarmLevelRequiredPopUp", delegate(FarmLevelRequiredPopUp popup) {
				popup.init(myParams);
				callback(popup);
			});
		}
	}
}
