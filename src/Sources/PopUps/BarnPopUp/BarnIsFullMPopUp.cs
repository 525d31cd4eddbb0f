/*
 * Barn-full notice: createPopUp runs init, which sets the title and wires the single button,
 * before handing the popup to the callback; the button raises signalOnUpgradeClick and hides the
 * popup.
 */
using UnityEngine;

namespace Sources.PopUps.BarnPopUp {
	public class BarnIsFullMPopUp : PopUp {
		public CandyButton upgrateButton;

		[Header("Config")]
		[System.NonSerialized]
		public SignalVoid signalOnUpgradeClick = new SignalVoid();

		private void init() {
			title = Translation._("Barn is Full");
			upgrateButton.signalOnClick.AddListener(onOkButtonClick);
		}

		private void onOkButtonClick() {
			signalOnUpgradeClick.Invoke();
			hide();
		}

		public static void createPopUp(GameScene parent, Callback<BarnIsFullMPopUp> callback) {
			openPopUp<BarnIsFullMPopUp>(parent, "BarnIsFullMPopUp", (popup) => {
				popup.init();
				callback(popup);
			});
		}
	}
}
