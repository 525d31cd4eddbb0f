/*
 * Decides when to show the piggy bank popup on the level-choice scene, starts the event when it
 * may begin, and runs the purchase loop from the popup. miniRoute is the entry point: it refreshes
 * the scene sticker, then asks isTimeToShowPopUp, which compares the current coins against the
 * coin count and time stored in KeyValue when the popup last opened. openPopUp writes those two
 * values each time it opens, so each opening drives the next decision. A failed payment reopens
 * the popup, and a successful one hands over to PiggyEventFinishRoute.
 */
using Sources.Backend;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using Sources.Platform.Analytics;
using Sources.PopUps.PiggyEventPopUp;

namespace Sources.Economics.PiggyEvent.Routes
{
    public class PiggyEventRoute
    {
        /// <summary>
        /// Minimum wait between repeat popups once the coins are enough, in milliseconds: 300000 ms
        /// is 5 minutes.
        /// </summary>
        private const int MIN_FULL_BANK_POPUP_INTERVAL = 300000; //5 min
        /// <summary>
        /// KeyValue keys for the time and coin count recorded by the most recent openPopUp.
        /// </summary>
        private const string STORAGE_PIGGY_POPUP_SHOWN_TIME = "piggyLastTimePopUpShown";
        private const string STORAGE_PIGGY_POPUP_SHOWN_COINS = "piggyLastCoinsPopUpShown";

        private static long lastTimePopUpWasShown
        {
            get
            {
                return KeyValue.readLong(STORAGE_PIGGY_POPUP_SHOWN_TIME);
            }

            set
            {
                KeyValue.writeLong(STORAGE_PIGGY_POPUP_SHOWN_TIME, value);
            }
        }

        private static int lastCoinsPopUpWasShown
        {
            get
            {
                return KeyValue.readInt(STORAGE_PIGGY_POPUP_SHOWN_COINS);
            }

            set
            {
                KeyValue.writeInt(STORAGE_PIGGY_POPUP_SHOWN_COINS, value);
            }
        }

        /// <summary>
        /// Returns true when the popup should be shown. With enough coins, reaching the enough
        /// threshold or the full bank for the first time forces a show and logs the matching
        /// analytics event; otherwise the popup waits until 5 minutes have passed since it last
        /// opened. Without enough coins, any change in the count since the last popup is enough to
        /// show it.
        /// </summary>
        public static bool isTimeToShowPopUp(MiniRouteParams args)
        {
            var hasEnoughCoins = PiggyEventManager.Instance.hasEnoughPiggyCoins();
            var lastShownCoins = lastCoinsPopUpWasShown;
            var currentCoins = PiggyEventManager.Instance.piggyCoins;

            if (hasEnoughCoins)
            {
                // The thresholds are tested on the count stored at the last popup, not on the
                // current count. A milestone therefore fires only while the last shown count was
                // still below it, and stops firing once openPopUp records a count at or above it.
                var isEnoughMin = PiggyEventManager.Instance.isEnoughCoinsAmount(lastShownCoins);
                var isEnoughMax = PiggyEventManager.Instance.isMaximumCoinsAmount(lastShownCoins);
                var canShow = false;
                if (!isEnoughMin)
                {
                    canShow = true;
                    AnalyticsManager.Instance.logPiggyBankEvent(PiggyBankAnalyticsEvents.EnoughCoinsReached);
                }

                if (!isEnoughMax && PiggyEventManager.Instance.hasMaximumPiggyCoins())
                {
                    canShow = true;
                    AnalyticsManager.Instance.logPiggyBankEvent(PiggyBankAnalyticsEvents.BecameFullBank);
                }

                if (canShow)
                {
                    return true;
                }
                else
                {
                    // The comparison is strict. If the popup last opened at time T, then at
                    // T+300001 ms this returns true, and at exactly T+300000 ms it returns false.
                    var waitedEnough = TimeUtilsMS.Now - lastTimePopUpWasShown > MIN_FULL_BANK_POPUP_INTERVAL;
                    return waitedEnough;
                }
            }
            else
            {
                // Below the enough threshold, any difference from the last shown count, up or
                // down, shows the popup; an equal count keeps it hidden.
                return currentCoins != lastShownCoins;
            }
        }

        /// <summary>
        /// Starts a payment for the piggy bank product through the popup's parent scene. On success
        /// the finish route takes over with the same callback; on failure the popup opens again,
        /// which records a new time and coin count.
        /// </summary>
        private static void buyPiggyBank(PiggyEventPopUp popup, CallbackVoid callback)
        {
            var p = new PaymentRoute.Params(RefererCategory.PiggyEventPopUp, string.Empty);

            p.product = ProductId.getInAppProduct("piggy_bank");

            popup.parentScene.paymentRoute.startPaymentRoute(p, (success) =>
            {
                if (success)
                {
                    PiggyEventFinishRoute.miniRoute(GameScene.activeScene, new MiniRouteParams(), callback);
                }
                else
                {
                    openPopUp(callback);
                }
            });
        }

        /// <summary>
        /// The coin count and time are recorded before the popup is created, so isTimeToShowPopUp
        /// measures from this opening. Closing the popup calls the callback; a purchase click
        /// passes the callback on to buyPiggyBank.
        /// </summary>
        private static void openPopUp(CallbackVoid callback)
        {
            lastCoinsPopUpWasShown = PiggyEventManager.Instance.piggyCoins;
            lastTimePopUpWasShown = TimeUtilsMS.Now;

            PiggyEventPopUp.createPopUp(GameScene.activeScene, popUp =>
            {
                popUp.signalPurchasePiggyBankClick.AddListener(() =>
                {
                    buyPiggyBank(popUp, callback);
                });

                popUp.signalOnClose.AddListener(() =>
                {
                    callback();
                });
            });
        }

        public static void startRoute(CallbackVoid callback)
        {
            openPopUp(callback);
        }

        /// <summary>
        /// Outside ChooseLevelScene the callback runs at once. With an active event, the sticker is
        /// refreshed and the popup shows only if it is time and no valid pending reward exists;
        /// that reward case is left to PiggyEventFinishRoute. With no active event, one is started
        /// when allowed, and the popup then opens without the timing check.
        /// </summary>
        public static void miniRoute(GameScene scene, MiniRouteParams args, CallbackVoid callback)
        {
            var chooseLevelScene = scene as ChooseLevelScene;

            if (chooseLevelScene == null)
            {
                callback();
                return;
            }

            var eventIsActive = PiggyEventManager.Instance.isPiggyEventActive();

            if (eventIsActive)
            {
                chooseLevelScene.piggyEventSticker.init();

                if (isTimeToShowPopUp(args) && !PiggyEventManager.Instance.hasValidPendingReward())
                {
                    startRoute(callback);
                }
                else
                {
                    callback();
                }
            }
            else
            {
                var canStart = PiggyEventManager.Instance.canStartPiggyEvent();

                if (canStart)
                {
                    // startPiggyEvent runs before the sticker's init, which reads
                    // isPiggyEventActive to choose between show and hide.
                    PiggyEventManager.Instance.startPiggyEvent();
                    chooseLevelScene.piggyEventSticker.init();
                    startRoute(callback);
                }
                else
                {
                    callback();
                }
            }
        }
    }
}
