/*
 * Piggy bank popup. It picks one of four layout modes from the PiggyEventManager state, shows the
 * piggy coin count, the event end timer and the in-app price, and offers a purchase that hides the
 * popup. createPopUp runs init once the popup opens, then passes it to the caller. In reward mode,
 * once the popup is fully visible, coins fly to a counter. Each finished part of the flight moves
 * slices of the remaining balance from the piggy label to the counter. The last part moves the
 * rest, waits 1.5 s and closes the popup.
 */
using System.Collections;
using Sources.Economics.Coins.UI;
using Sources.Economics.PiggyEvent;
using Sources.Economics.Sales.UI;
using Sources.Economics.Transactions;
using Sources.Platform.Analytics;
using Sources.common.piggyEventBar;
using Sources.DeveloperTools.StateLayout;
using UnityEngine;

namespace Sources.PopUps.PiggyEventPopUp {
    public class PiggyEventPopUp : PopUp {

        [StateLayoutEnum]
        public enum Mode {
            InitialMode = 0,
            CanBuyMode = 1,
            FullMode = 2,
            RewardMode = 3,
        }

        [Header("PiggyEventPopUp config")]
        public PiggyEventBar piggyEventBar;
        public CandyLabel timerLabel;
        public CandyLabel coinsLabel;
        public CandyButton okButton;
        public CandyButton purchaseButton;

        public GameObject guiCoins;
        public UI2DSprite guiCoinsSprite;
        public CoinsQuantityAutoupdate coinsQuantity;
        public CoinsFlyAnimation coinsFlyAnimation;
        public UIPanel animationZone;

        public StateLayout stateLayout;

        public SignalVoid signalPurchasePiggyBankClick = new SignalVoid();

        private int scoreToAddDuringAnimation;


        private void Start() {
            // The animation zone is placed one depth above the popup, so the flying coins draw
            // over it.
            animationZone.depth = myDepth + 1;

            okButton.signalOnClick.AddListener(onOkClick);
            purchaseButton.signalOnClick.AddListener(onPurchaseClick);

            guiCoins.gameObject.SetActive(false);
        }

        protected override void onPopUpFullyVisible() {
            Mode mode = getCurrentMode();
            if (mode == Mode.RewardMode) {
                launchCoinsFlyAnimation();
            }
        }

        private void onOkClick() {
            Mode mode = getCurrentMode();

            if (mode == Mode.RewardMode) {
                onRewardModeClose();
            } else {
                hideInitiated();
            }
        }

        private void onRewardModeClose() {
            coinsFlyAnimation.stop();
            coinsFlyAnimation.signalOnPartOfCoinsFinishedFlying.RemoveListener(onPartOfCoinsFinishedFlying);

            hideInitiated();
        }

        private void onPurchaseClick() {
            // Does nothing once hiding has started.
            if (!hideStarted) {
                signalPurchasePiggyBankClick.Invoke();
                AnalyticsManager.Instance.logPiggyBankEvent(PiggyBankAnalyticsEvents.BuyOutPressed);
                hide();
            }
        }

        private void updatePurchaseLabel() {
            // The price is looked up by product id; if no price is found, the button keeps its
            // current label.
            InAppPrice inAppPrice = ProductId.priceById("piggy_bank");
            if (inAppPrice != null) {
                purchaseButton.labelText = inAppPrice.ToString();
            }
        }

        private void updatePiggyCoins(int coinsAmount) {
            coinsLabel.text = NumbersFormat.formatLongNumber(coinsAmount);
        }

        private void setTimer() {
            BackwardTimer backwardTimer = timerLabel.GetComponent<BackwardTimer>();
            if (backwardTimer != null) {
                PiggyEventManager piggyEventManager = PiggyEventManager.Instance;

                // 0 is passed when the event is inactive. Otherwise piggyEventEnd is passed as the
                // timer's end value.
                long seconds = 0;

                if (piggyEventManager.isPiggyEventActive()) {
                    seconds = piggyEventManager.piggyEventEnd;
                }

                backwardTimer.startTimer(seconds);
            }
        }

        private void setMode(Mode mode) {
            stateLayout.setState(mode);
            piggyEventBar.init();
            updatePiggyCoins(PiggyEventManager.Instance.piggyCoins);
        }

        private void launchCoinsFlyAnimation() {
            guiCoins.gameObject.SetActive(true);

            // The whole current balance is queued to be moved to the counter during the animation.
            scoreToAddDuringAnimation = PiggyEventManager.Instance.piggyCoins;

            // Switched back off in onLastCoinAdded, 1.5 s after the last slice.
            coinsQuantity.enableAnimationMode();

            var flyAnimParams = new CoinsFlyAnimation.Params {
                depth = 100, //покрываем всё
                startSize = 89, //размер иконки монеты на экране при начале анимации
                endSize = guiCoinsSprite.height, //размер иконки монеты на экране в конце анимации
                maxPos = new Vector2(-450, 100)
            };

            coinsFlyAnimation.init(flyAnimParams);
            coinsFlyAnimation.signalOnPartOfCoinsFinishedFlying.AddListener(onPartOfCoinsFinishedFlying);
            coinsFlyAnimation.fly();
        }

        private void onPartOfCoinsFinishedFlying(int progressPercents) {
            StartCoroutine(addCoins(progressPercents));
        }

        /// <summary>
        /// Each reported part adds two slices 0.01 s apart. Only the second slice of the 100
        /// percent report counts as the last coin.
        /// </summary>
        private IEnumerator addCoins(int progressPercents) {
            yield return new WaitForSeconds(0.01f); //wait a little bit for a coin to appear on the screen
            addCoinsOneTime(false);
            yield return new WaitForSeconds(0.01f);
            bool isLastCoin = progressPercents == 100;
            addCoinsOneTime(isLastCoin);
        }

        private void addCoinsOneTime(bool isLastCoin) {
            int coinsAdd;
            if (isLastCoin) {
                coinsAdd = scoreToAddDuringAnimation;
            } else {
                // Each slice is a tenth of what is left, not of the start. For example, 1000 gives
                // 100 and leaves 900, then 90 and leaves 810. Integer division gives 0 once under
                // 10 remain. The last slice takes the whole remainder, so the counter total
                // matches the balance exactly.
                coinsAdd = scoreToAddDuringAnimation / 10; //10 спрайтов монетки сыпятся в анимации
            }

            scoreToAddDuringAnimation -= coinsAdd;

            coinsQuantity.addCount(coinsAdd);
            // The label shows what is still left to move, and reaches 0 after the last slice.
            updatePiggyCoins(scoreToAddDuringAnimation);
            if (isLastCoin) {
                StartCoroutine(onLastCoinAdded());
            }
        }

        private IEnumerator onLastCoinAdded() {
            yield return new WaitForSeconds(1.5f);

            coinsQuantity.disableAnimationMode();

            // Shares the close path with the ok button, which also stops the animation and drops
            // the listener.
            onRewardModeClose();
        }

        /// <summary>
        /// Checked in priority order: a pending reward beats full, full beats can-buy, and anything
        /// else is the initial mode.
        /// </summary>
        private static Mode getCurrentMode() {
            PiggyEventManager piggyEventManager = PiggyEventManager.Instance;

            if (piggyEventManager.hasValidPendingReward()) {
                return Mode.RewardMode;
            }

            if (piggyEventManager.hasMaximumPiggyCoins()) {
                return Mode.FullMode;
            }

            if (piggyEventManager.hasEnoughPiggyCoins()) {
                return Mode.CanBuyMode;
            }

            return Mode.InitialMode;
        }

        private void init() {
            title = Translation._("Piggy Bank");
            setMode(getCurrentMode());
            setTimer();
            updatePurchaseLabel();
        }

        public static void createPopUp(GameScene parent, Callback<PiggyEventPopUp> callback) {
            // init runs before the caller's callback, so the caller sees mode, timer and price
            // already set.
            openPopUp(parent, "PiggyEventPopUp", (PiggyEventPopUp popup) => {
                popup.init();
                callback(popup);
            });
        }

    }
}
