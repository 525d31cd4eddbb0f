/*
 * Lives popup for the bonus collection event: on Start it picks the layout and title from whether
 * a refill is available, prices the refill button, wires refill and play to their signals, and
 * counts down to the next refill. When the countdown ends it asks BonusCollectionManager to refill
 * and, if that succeeds, switches to the layout for having lives.
 */
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Sales.UI;
using Sources.GameEvents.BonusCollection;

namespace Sources.PopUps.BonusCollectionLivesPopUp {
	public class BonusCollectionLivesPopUp : PopUp {
		[StateLayoutEnum]
		public enum PopUpState {
			NoLives=1,
			AtLeastOneLive=2
		}

		public CandyButton refillButton;
		public CandyButton playButton;

		public BackwardTimer backwardTimer;

		public StateLayout popupStateLayout = null;

		public SignalVoid signalOnRefill=new SignalVoid();
		public SignalVoid signalOnPlay=new SignalVoid();

		void Start() {
			initDesign();
			connectSignals();
			setTimer();
		}

		void initDesign() {
			bool isRefillAvailable = BonusCollectionManager.Instance.isRefillAvailable();
			// An available refill is shown as the no-lives state with the "Get more lives" title.
			if(isRefillAvailable) {
				title = Translation._("Get more lives");
				popupStateLayout.setState(PopUpState.NoLives);
			} else {
				title = Translation._("Lives");
				popupStateLayout.setState(PopUpState.AtLeastOneLive);
			}

			int neededCrystals = BonusCollectionManager.Instance.getRefillPrice();
			refillButton.setCoinsQuantity(neededCrystals);
		}

		void connectSignals() {
			refillButton.signalOnClick.AddListener(onRefillClick);
			playButton.signalOnClick.AddListener(onPlayClick);
		}

		void setTimer() {
			long currentTime=TimeUtilsMS.Now;
			long remainingTime=BonusCollectionManager.Instance.getRefillRemainingTime();
			// The manager gives a remaining time but the timer takes an absolute end, e.g. now
			// plus 30000 ms.
			long endTime=currentTime+remainingTime;

			backwardTimer.startTimer(endTime);
			backwardTimer.signalOnTimeUp.AddListener(onTimerUp);
		}

		void onTimerUp() {
			bool isRefereshed=BonusCollectionManager.Instance.refillIfCan();
			// Only the layout changes here; the title chosen in initDesign stays.
			if(isRefereshed) {
				popupStateLayout.setState(PopUpState.AtLeastOneLive);
			}
		}

		void onRefillClick() {
			signalOnRefill.Invoke();
		}

		void onPlayClick() {
			signalOnPlay.Invoke();
		}

		public static void createPopUp(GameScene parent,Callback<BonusCollectionLivesPopUp> callback) {
			openPopUp<BonusCollectionLivesPopUp>(parent, "BonusCollectionLivesPopUp",(popup)=>{
				callback(popup);
			});
		}
	}
}
