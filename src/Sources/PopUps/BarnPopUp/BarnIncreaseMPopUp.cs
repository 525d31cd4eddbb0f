/*
 * Popup for raising barn capacity: titled with the new storage size, it fills two prepared rows
 * from the first two tool requirements of the upgrade info. A row's buy request is passed on as
 * signalOnBuySingleTool and the upgrade button raises signalOnUpgradeClick; either action hides
 * the popup.
 */
using System.Collections.Generic;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using UnityEngine;

namespace Sources.PopUps.BarnPopUp {
	public class BarnIncreaseMPopUp : PopUp {
		public CandyButton upgrateButton;

		[Header("Config")]
		[System.NonSerialized]
		public SignalVoid signalOnUpgradeClick = new SignalVoid();

		public Signal<BarnProductPurchase> signalOnBuySingleTool = new Signal<BarnProductPurchase>();

		public List<BarnIncreaseItem> rows = new List<BarnIncreaseItem>();

		public class Params {
			public BarnCapacityInfo upgradeInfo;
		}

		private void init(Params newParams) {
			// The target storage is passed under the key count for the {count} placeholder.
			title = Translation._("Increase barn to {count}",new Dictionary<string, string> {{"count",newParams.upgradeInfo.storage.ToString()}});
			BarnIncreaseItem.Params wheatIncreaseItemParams = new BarnIncreaseItem.Params();
			// Needs at least two tools and at least two rows; only the first two of each are used,
			// paired by index.
			wheatIncreaseItemParams.productQuantity = newParams.upgradeInfo.tools[0];
			BarnIncreaseItem wheatIncreaseItem = rows[0];
			wheatIncreaseItem.createIncreaseBarnItem(wheatIncreaseItemParams);
			wheatIncreaseItem.signalOnBuyClick.AddListener(onBuySingleBuyClick);

			BarnIncreaseItem.Params cornIncreaseItemParams = new BarnIncreaseItem.Params();
			cornIncreaseItemParams.productQuantity = newParams.upgradeInfo.tools[1];
			BarnIncreaseItem cornIncreaseItem = rows[1];
			cornIncreaseItem.createIncreaseBarnItem(cornIncreaseItemParams);
			cornIncreaseItem.signalOnBuyClick.AddListener(onBuySingleBuyClick);

			upgrateButton.signalOnClick.AddListener(onIncreaseBarnButtonClick);
		}

		private void onBuySingleBuyClick(BarnProductPurchase purchase) {
			signalOnBuySingleTool.Invoke(purchase);
			// The popup hides right after forwarding, so the caller handles the purchase with the
			// popup already closing.
			hide();
		}

		private void onIncreaseBarnButtonClick() {
			signalOnUpgradeClick.Invoke();
			hide();
		}

		public static void createPopUp(GameScene parent, Params myParams, Callback<BarnIncreaseMPopUp> callback) {
			openPopUp<BarnIncreaseMPopUp>(parent, "BarnIncreaseMPopUp", (popup) => {
				popup.init(myParams);
				callback(popup);
			});
		}
	}
}
