/*
 * Speed-up panel for a producing animal: once a second it shows the time left until endTime, fills
 * a progress bar against duration, and prices the skip in crystals unless freeMode makes it free.
 * The tick listener is attached only while the object is enabled. createSpeedUpPopUp sets the
 * params, runs one tick at once and re-arms the one-shot timeout signal. The upgrade button
 * reports the last computed price, and static hooks tell outside code when the panel is created,
 * used or disabled.
 */
using Sources.Economics.Crystals;
using UnityEngine;

namespace Sources.PopUps.AnimalHousePopUp {
	public class AnimalSpeedUpPopUp : MonoBehaviour {
		[Header("Config")]
		[System.NonSerialized]
		public static CallbackVoid hookOnPopUpCreated = null;
		public static CallbackVoid hookOnSpeedUp;
		public static CallbackVoid hookOnDisable;

		public CandyLabel productTitle;
		public CandyButton upgrateButton;
		public CandyLabel timer;
		public UIProgressBar progress;
		public Transform tutorialArrow = null;

		public SignalInt signalOnUpgradeClick = new SignalInt();
		public SignalVoid signalOnTimeOut = new SignalVoid();
		
		private Params animalPopUpParams;
		/// <summary>
		/// Limits signalOnTimeOut to one call per setup, since ticks keep arriving after the end
		/// time has passed.
		/// </summary>
		private bool isTimeOutCalled = false;
		/// <summary>
		/// Updated only by non-free ticks; starts at zero.
		/// </summary>
		private int lastCrystalsPrice = 0;

		public class Params {
			public string productTitle = string.Empty;
			public long endTime;
			public long duration;
			public bool freeMode;
		}

		private void onOkButtonClick() {
			signalOnUpgradeClick.Invoke(lastCrystalsPrice);
			if (hookOnSpeedUp != null) {
				hookOnSpeedUp();
			}
		}

		void Start() {
			upgrateButton.signalOnClick.AddListener(onOkButtonClick);
		}

		private void OnEnable() {
			EachSecond.Instance.signalEachSecond.AddListener(eachSecond);
		}

		private void OnDisable() {
			EachSecond.Instance.signalEachSecond.RemoveListener(eachSecond);
			if (hookOnDisable != null) {
				hookOnDisable();
			}
		}

		private void eachSecond() {
			// Ticks can arrive before createSpeedUpPopUp has supplied params.
			if (animalPopUpParams == null) {
				return;
			}
			
			var deltaTimeToUpgrade = animalPopUpParams.endTime - TimeUtilsMS.Now;
			if (deltaTimeToUpgrade < 0) {
				if (!isTimeOutCalled) {
					signalOnTimeOut.Invoke();
					isTimeOutCalled = true;
				}
			} else {
				timer.text = TimeFormatMS.formatTime(deltaTimeToUpgrade);
				// Progress is the elapsed share of duration, e.g. 60000 ms duration with 15000 ms
				// left gives 1 - 0.25 = 0.75.
				float animalProgressPercent = 1 - ((float)deltaTimeToUpgrade / (float)animalPopUpParams.duration);
				progress.value = animalProgressPercent;
				if (animalPopUpParams.freeMode) {
					upgrateButton.setCoinsQuantity(0);
				} else {
					var crystalsQuantityByTime = CrystalsManager.Instance.getCrystalsQuantityByTime(deltaTimeToUpgrade);
					lastCrystalsPrice = crystalsQuantityByTime;
					upgrateButton.setCoinsQuantity(crystalsQuantityByTime);
				}
			}
		}

		public void createSpeedUpPopUp(Params newParams) {
			animalPopUpParams = newParams;
			if (tutorialArrow != null) {
				if (newParams.freeMode) {
					tutorialArrow.gameObject.SetActive(true);
				} else {
					tutorialArrow.gameObject.SetActive(false);
				}
			}

			productTitle.text = newParams.productTitle;
			// Fills the timer, progress and price at once instead of waiting up to a second for
			// the first tick.
			eachSecond();
			isTimeOutCalled = false;
			if (hookOnPopUpCreated != null) {
				hookOnPopUpCreated();
			}
		}
	}
}
