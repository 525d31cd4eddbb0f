/*
 * The game's analytics calls in its own terms (levels, payments, pop-ups, tasks, builder, social,
 * pushes), each turned into a Statistics2 event with its parameters and so handed to every
 * provider.
 */
using Sources.api.entities;
using Sources.Economics.Transactions;

namespace Sources.Platform.Analytics
{
    /// <summary>
    /// One shared instance is reached through Instance; relogin drops it, so the next access builds
    /// a new one with the purchase flag cleared. Every log call goes to Statistics2, either
    /// directly or through log.
    /// </summary>
    public class AnalyticsManager
    {
        /// <summary>
        /// Enum values reach the event as text through parameters, so each is logged by its member
        /// name, for example LoseType.NoMoves as "NoMoves".
        /// </summary>
        public enum LoseType { Quit, NoMoves }
        public enum RateType { Rate_Clicked, Rate_Promt_Opened }
        public enum InviteReferrer { Lives_Popup, Farm_Friends_PopUp }
        public enum InviteType { Invite_Clicked }

        private static AnalyticsManager _instance;
        public static AnalyticsManager Instance
        {
            get { return _instance ??= new AnalyticsManager(); }
        }

        public static void relogin()
        {
            _instance = null;
        }

        /// <summary>
        /// Set by logRealMoneyPayment on every logged payment, but not by cancels; it is cleared
        /// only by init or by a new instance after relogin.
        /// </summary>
        public bool madeFirstPurchaseDuringSession { get; private set; }

        public void init()
        {
            madeFirstPurchaseDuringSession = false;
        }

        // Pairs of name and value (an int stays an int, anything else is written as text).
        private static StatisticsParameters parameters(object[] pairs)
        {
            StatisticsParameters p = new StatisticsParameters();
            // Names sit at even positions and values at odd ones. The loop stops when no value
            // follows, so a trailing name is dropped: { "a", 1, "b" } gives only a = 1. A name
            // that is not a string makes the cast throw.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                // Only a boxed int matches here. A bool becomes "True" or "False", an enum its
                // member name, and a null value an empty string.
                if (pairs[i + 1] is int n)
                    p.setInt((string)pairs[i], n);
                else
                    p.setString((string)pairs[i], pairs[i + 1]?.ToString() ?? string.Empty);
            }
            return p;
        }

        private static void log(string name, params object[] pairs)
        {
            // params lets callers list the pairs inline; they are converted before Statistics2
            // sees them.
            Statistics2.logEvent(name, parameters(pairs));
        }

        public void logOpenLevel(ILevelInfoExtra level)
        {
            log("LevelOpen", "level", level.getDisplayedLevelId(), "main", level.isMainLevel());
        }

        public void logLevelWin(ILevelInfoExtra level)
        {
            // The level id goes as its own argument, so only the main flag is built as a
            // parameter.
            Statistics2.logLevelWin(level.getDisplayedLevelId(), parameters(new object[] { "main", level.isMainLevel() }));
        }

        public void logLevelLose(ILevelInfoExtra level, LoseType type)
        {
            Statistics2.logLevelLose(level.getDisplayedLevelId(), parameters(new object[] { "main", level.isMainLevel(), "reason", type }));
        }

        public void logNoMoreMoves(int level, int additionalMovesId)
        {
            log("LevelAdditionalMoves", "level", level, "offer", additionalMovesId);
        }

        public void logRealMoneyPayment(string transactionId, string productId, InAppPrice price, PaymentCategory category,
            INativeProduct storeProduct, RefererCategory referer, string refererId)
        {
            // The flag is set before the call to Statistics2, so it is already true if that call
            // throws.
            madeFirstPurchaseDuringSession = true;
            Statistics2.logRealMoneyPayment(transactionId, productId, price, category.ToString(), storeProduct,
                parameters(new object[] { "referer", referer, "refererId", refererId }));
        }

        public void logRealMoneyPaymentCancel(string transactionId, string productId, InAppPrice price, PaymentCategory category,
            INativeProduct storeProduct, RefererCategory referer, string refererId)
        {
            // Unlike a payment, a cancel leaves madeFirstPurchaseDuringSession as it is.
            Statistics2.logRealMoneyPaymentCancel(transactionId, productId, price, category.ToString(), storeProduct,
                parameters(new object[] { "referer", referer, "refererId", refererId }));
        }

        public void logInnerMoneyPayment(string productId, int quantity, int price, PaymentCurrency currency, RefererCategory referer, string refererId)
        {
            // Here the referer goes to Statistics2 as a plain string argument, and only refererId
            // goes as a parameter.
            Statistics2.logInnerMoneyPayment(productId, quantity, price, currency.ToString(), referer.ToString(),
                parameters(new object[] { "refererId", refererId }));
        }

        public void logInnerCurrencyUsage(int price, PaymentCurrency currency, PurchaseReferer referer)
        {
            // Both referer fields come from the PurchaseReferer; a null refererId is written as an
            // empty string.
            log("InnerCurrencyUsage", "price", price, "currency", currency, "referer", referer.referer, "refererId", referer.refererId);
        }

        public void logCoinsPurchaseSuccess(string productId, PaymentsManager.CoinsPopUpVariant variant)
        {
            log("CoinsPurchase", "product", productId, "variant", variant);
        }

        public void logOpenCoinsPopup(RefererCategory referer, string refererId)
        {
            // Open and close share the event name CoinsPopUp and differ only in the action value,
            // as do the other pop-up and task pairs.
            log("CoinsPopUp", "action", "Open", "referer", referer, "refererId", refererId);
        }

        public void logCloseCoinsPopup(RefererCategory referer, string refererId)
        {
            log("CoinsPopUp", "action", "Close", "referer", referer, "refererId", refererId);
        }

        public void logOpenLivesPopUp()
        {
            log("LivesPopUp", "action", "Open");
        }

        public void logCloseLivesPopUp()
        {
            log("LivesPopUp", "action", "Close");
        }

        public void logOpenTaskPopUp(int tasks, bool canDoTasks)
        {
            log("TaskPopUp", "action", "Open", "tasks", tasks, "canDo", canDoTasks);
        }

        public void logCloseTaskPopUp(int tasks, bool canDoTasks)
        {
            log("TaskPopUp", "action", "Close", "tasks", tasks, "canDo", canDoTasks);
        }

        public void logStartTask(int taskId)
        {
            log("Task", "action", "Start", "task", taskId);
        }

        public void logFinishTask(int taskId)
        {
            log("Task", "action", "Finish", "task", taskId);
        }

        public void logPiggyBankEvent(PiggyBankAnalyticsEvents e)
        {
            log("PiggyBank", "event", e);
        }

        public void logSalePurchase(string saleId, string purchaseId)
        {
            log("SalePurchase", "sale", saleId, "product", purchaseId);
        }

        public void logInviteFriendsAction(InviteReferrer referrer, InviteType type)
        {
            log("InviteFriends", "referrer", referrer, "action", type);
        }

        public void logRateGameAction(RateType type)
        {
            log("RateGame", "action", type);
        }

        public void logSocialEvent(SocialAnalyticsEvents e)
        {
            log("Social", "event", e);
        }

        public void logOpenAppFromPushNotification(PushNotification push)
        {
            // The variant comes from the first content only; with no contents an empty string is
            // logged instead of indexing an empty list.
            log("OpenFromPush", "push", push.pushTypeId, "variant", push.contents.Count > 0 ? push.contents[0].variantId : string.Empty);
        }

        public void logBuilderEvent(BuilderAnalyticsEvents e, int value)
        {
            // Forwards with a null item, which parameters writes as an empty string.
            logBuilderEvent(e, null, value);
        }

        public void logBuilderEvent(BuilderAnalyticsEvents e, string item = null, int value = 0)
        {
            // value stays an int parameter, while e and item go as text.
            log("Builder", "event", e, "item", item, "value", value);
        }
    }
}
