/*
 * One offer row in the booster shop: createRow fills the quantity, popular tag, coin price and
 * booster icon from a BoosterPurchase and wires the price button, which then raises
 * signalBoosterClick with that purchase's product.
 */
using Sources.Economics.Boosters;
using UnityEngine;
using Sources.Economics.Transactions;

namespace Sources.PopUps.BuyBoosterPopUp {
	public class BoosterPopUpOneRow:MonoBehaviour {
		public UI2DSprite boosterIcon;
		public CandyLabel quantityLabel;
		public CandyButton priceButton;
		public CandyLabel offerTitle;
		public Transform offerLabel;

		private BoosterPurchase purchaseInfo;

		[System.NonSerialized]
		public SignalBoosterPuchase signalBoosterClick =new SignalBoosterPuchase();


		public void createRow(BoosterPurchase newPurchaseInfo) {
			purchaseInfo = newPurchaseInfo;

			quantityLabel.text = "x" + newPurchaseInfo.boosterQuantity;
			if(newPurchaseInfo.isPopular) {
				offerTitle.text=Translation._("Popular");
			} else {
				// Non-popular offers hide the whole offer tag rather than clearing its title.
				offerLabel.gameObject.SetActive(false);
			}

			priceButton.setCoinsQuantity(newPurchaseInfo.product.coinsPrice);
			boosterIcon.sprite2D=BoosterManager.Instance.getSpriteByBooster(purchaseInfo.boosterInfo.booster);

			// createRow adds a listener on each call, so calling it twice on one row makes a
			// single click fire twice.
			priceButton.signalOnClick.AddListener(onPriceButtonClick);
		}

		void onPriceButtonClick() {
			signalBoosterClick.Invoke(purchaseInfo.product);
		}
	}
}
