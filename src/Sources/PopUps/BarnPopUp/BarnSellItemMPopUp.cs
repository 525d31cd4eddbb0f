/*
 * Sell dialog for a barn product: the player picks a quantity from 1 to quantityMax with minus and
 * plus buttons, sees quantity times pricePerOne as the payout, and confirms to raise
 * signalOnSellClick with the count and hide. init stores the params passed to createPopUp and
 * Start reads them, so they must be set before Unity first calls Start on the popup.
 */
using Sources.Builder.Barn;
using UnityEngine;

namespace Sources.PopUps.BarnPopUp {
	public class BarnSellItemMPopUp : PopUp {
		public static CallbackVoid hookOnPopUpOpened;

		public CandyButton sellButton;
		public GGButton minusButton;
		public GGButton plusButton;
		public CandyLabel productQuantityLabel;
		public UI2DSprite productSprite;
		public CandyLabel getCrystalsLabel;
		private Params barnParams;

		public class Params {
			public string title;
			public int quantityMax;
			public int pricePerOne;
			public Sprite icon;
		}

		[Header("Config")]
		[System.NonSerialized]
		public SignalInt signalOnSellClick = new SignalInt();
		public static Callback<BarnSellItemMPopUp> hookOnPopUpCreated = null;
		
		private int currentProductQuantity = 1;

		private void init(Params myParams) {
			barnParams = myParams;
			title = Translation._(myParams.title);
			if (hookOnPopUpCreated != null) {
				hookOnPopUpCreated(this);
			}
		}

		protected override void onPopUpFullyVisible() {
			if (hookOnPopUpOpened != null) {
				hookOnPopUpOpened();
			}
		}

		void Start() {
			int newProductQuantity = 1;
			// The starting quantity is half the maximum with integer division, e.g. 7 gives 3 and
			// 10 gives 5; a maximum of exactly 1 starts at 1.
			if (barnParams.quantityMax != 1) {
				newProductQuantity = barnParams.quantityMax / 2;
			}

			currentProductQuantity = newProductQuantity;
			changeProductInfo();
			productSprite.sprite2D = barnParams.icon;
			sellButton.signalOnClick.AddListener(onOkButtonClick);
			minusButton.signalOnClick.AddListener(onMinusClick);
			plusButton.signalOnClick.AddListener(onPlusClick);
		}

		private void changeProductInfo() {
			productQuantityLabel.text = "x" + currentProductQuantity;
			// Payout is count times unit price, e.g. 3 items at 4 each shows 12.
			int newPrice = currentProductQuantity * barnParams.pricePerOne;
			getCrystalsLabel.text = newPrice.ToString();
		}

		private void onMinusClick() {
			// Stops at 1, so the minus button cannot reach zero.
			if (currentProductQuantity > 1) {
				currentProductQuantity--;
				changeProductInfo();
			}
		}

		private void onPlusClick() {
			// Stops at quantityMax, so the count can never exceed what the params allow.
			if (currentProductQuantity < barnParams.quantityMax) {
				currentProductQuantity++;
				changeProductInfo();
			}
		}

		private void onOkButtonClick() {
			signalOnSellClick.Invoke(currentProductQuantity);
			hide();
		}

		public static void createPopUp(GameScene parent, Params myParams, Callback<BarnSellItemMPopUp> callback) {
			openPopUp<BarnSellItemMPopUp>(parent, "BarnSellItemMPopUp", (popup) => {
				popup.init(myParams);
				callback(popup);
			});
		}
	}
}
