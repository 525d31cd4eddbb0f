/*
 * A level-up popup that shows the crystal reward, the new level number and up to six unlocked item
 * icons. createPopUp opens the prefab and runs init to fill these in. A sound plays once the popup
 * is fully visible, and OK starts hiding it.
 */
using System.Collections.Generic;
using Sources.Builder.FarmLevel;
using Sources.DeveloperTools.StateLayout;
using UnityEngine;

namespace Sources.PopUps.FarmLevelUpPopUp {
	public class FarmLevelUpPopUp : PopUp {
		/// <summary>
		/// Matches the highest layout state, SixItem; levelUpSpritesPlaces needs at least this many
		/// entries.
		/// </summary>
		private const int MAX_ITEMS = 6;

		public class Params {
			public FarmLevelNextLevelInfo nextLevelInfo;
		}

		[StateLayoutEnum]
		public enum LevelUpProductsMode { ZeroItem, OneItem, TwoItem, ThreeItem, FourItem, FiveItem, SixItem }
		//config
		[Header("PurchasePopUp config")]
		public GGButton okButton;
		public CandyLabel rewardLabel;
		public CandyLabel levelLabel;
		public CandyLabel levelLabelInPopUp;
		public List<UI2DSprite> levelUpSpritesPlaces;
		public StateLayout stateLayout;
		public AudioClip soundFarmLevelUp;

		// Use this for initialization
		void init(Params myParams) {
			title = Translation._("Level Up");
			var myLevelUpData = myParams.nextLevelInfo;
			rewardLabel.text = NumbersFormat.formatLongNumber(myLevelUpData.rewardCrystals);
			levelLabel.text = myLevelUpData.nextLevelId.ToString();
			levelLabelInPopUp.text = myLevelUpData.nextLevelId.ToString();
			// The count is clamped to 0..6 and cast to the enum, whose order matches item counts.
			// Example: nine unlocked items give 6, which selects SixItem, and only the first six
			// icons are drawn.
			int availableProducts = myLevelUpData.unlockedItems.Count;  
			if (availableProducts > MAX_ITEMS) availableProducts = MAX_ITEMS;
			if (availableProducts < 0) availableProducts = 0;
			stateLayout.setState((LevelUpProductsMode)availableProducts);

			// With zero items nothing is drawn, and the ZeroItem state is shown.
			if (myLevelUpData.unlockedItems.Count > 0) {
				for (int i=0; i<availableProducts; i++) {
					levelUpSpritesPlaces[i].sprite2D = myLevelUpData.unlockedItems[i].icon;
				}
			}

			okButton.signalOnClick.AddListener(onOkButtonClick);
		}

		protected override void onPopUpFullyVisible() {
			SoundManager.playEffect(soundFarmLevelUp);
		}

		private void onOkButtonClick() {
			hideInitiated();
		}

		public static void createPopUp(GameScene parent, Params myParams, PopUp.Callback<FarmLevelUpPopUp> callback) {
			openPopUp(parent, "FarmLevelUpPopUp", delegate(FarmLevelUpPopUp popup) {
				popup.init(myParams);
				callback(popup);
			});
		}
	}
}
