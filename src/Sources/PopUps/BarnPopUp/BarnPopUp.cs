/*
 * Barn contents popup: it rebuilds a scrolling grid with one cell per stored product, shows stored
 * total over capacity, and shows the upgrade button only while BarnManager offers an upgrade.
 * refreshBarn can be called again after a change and plays a sound when capacity differs from the
 * last value it saw. Product taps surface as signalOnProductClick and the upgrade button as
 * signalOnUpgradeClick, and static hooks report creation and full visibility.
 */
using System.Collections.Generic;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using UnityEngine;

namespace Sources.PopUps.BarnPopUp {
	public class BarnPopUp : PopUp {
		public static CallbackVoid hookOnPopUpOpened;

		[Header("Config")]
		public UIPanel scrollViewPanel;

		public UIGrid barnTable = null;
		public UIScrollView scrollView = null;
		public GameObject barnOneItem = null;
		public CandyButton upgrateButton;
		public CandyLabel capacity;
		public Signal<BarnProduct> signalOnProductClick = new Signal<BarnProduct>();
		public SignalVoid signalOnUpgradeClick = new SignalVoid();

		public static Callback<BarnPopUp> hookOnPopUpCreated = null;

		public AudioClip soundOnUpgrade;

		private int lastBarnCapacity;

		void Start() {
			// Puts the scroll panel one step above the popup's own depth so its contents draw over
			// the popup.
			scrollViewPanel.depth = myDepth + 1;
		}

		protected override void onPopUpFullyVisible() {
			if (hookOnPopUpOpened != null) {
				hookOnPopUpOpened();
			}
		}

		private void initBarnContent() {
			scrollView.ResetPosition();
			//remove previous elements
			foreach (Transform child in barnTable.transform) {
				// Destroy only takes effect at the end of the frame, so cells are deactivated
				// first to hide them at once.
				child.gameObject.SetActive(false);
				Destroy(child.gameObject);
			}

			List<BarnProductQuantity> barnProducts = BarnManager.Instance.getProductsInBarn();

			foreach (var barnProduct in barnProducts) {
				GameObject itemGo = NGUITools.AddChild(barnTable.gameObject, barnOneItem);
				BarnProductItem item = itemGo.GetComponent<BarnProductItem>();
				item.showProduct(barnProduct);
				item.onClickAction = onProductClick;
				UIWidget widget = item.GetComponent<UIWidget>();
				// Every cell gets the same fixed widget depth.
				widget.depth = 5;
			}

			// Reposition lays out the new cells; the scroll view is reset again so it fits the new
			// content size.
			barnTable.Reposition();
			scrollView.ResetPosition();
		}

		void onProductClick(BarnProduct product) {
			signalOnProductClick.Invoke(product);
		}

		public void refreshBarn() {
			initBarnContent();
			int barnCapacity = BarnManager.Instance.getBarnCapacity();
			// lastBarnCapacity starts at 0, so the first refresh records the capacity silently;
			// e.g. 50 then 75 plays the sound, 50 then 50 does not.
			if (lastBarnCapacity > 0 && lastBarnCapacity != barnCapacity) {
				SoundManager.playEffect(soundOnUpgrade);
			}

			lastBarnCapacity = barnCapacity;
			// Shows stored total over capacity, e.g. 42/50.
			capacity.text = string.Format("{0}/{1}",BarnManager.Instance.getBarnTotalProducts(),barnCapacity);
			BarnCapacityInfo barnUpgradeInfo = BarnManager.Instance.getBarnUpgradeInfo();
			if(barnUpgradeInfo!=null) {
				upgrateButton.gameObject.SetActive(true);
			} else {
				upgrateButton.gameObject.SetActive(false);
			}
		}

		private void onButtonClick() {
			signalOnUpgradeClick.Invoke();
		}

		private void init() {
			title = Translation._("Barn");
			refreshBarn();
			upgrateButton.signalOnClick.AddListener(onButtonClick);
			if (hookOnPopUpCreated != null) {
				hookOnPopUpCreated(this);
			}
		}

		public static void createPopUp(GameScene parent, Callback<BarnPopUp> callback) {
			openPopUp<BarnPopUp>(parent, "BarnPopUp", (popup) => {
				popup.init();
				callback(popup);
			});
		}
	}
}
