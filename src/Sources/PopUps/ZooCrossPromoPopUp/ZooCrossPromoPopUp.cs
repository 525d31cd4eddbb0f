/*
 * Cross-promotion popup for another game that shows one of three randomly chosen layouts, plus a
 * play button that opens or installs the promoted package. Each opening stores the current time in
 * popupTimestamp, which is cached in a static field and persisted in KeyValue storage. Closing
 * runs the caller's callback once.
 */
using Sources.DeveloperTools.StateLayout;

namespace Sources.PopUps.ZooCrossPromoPopUp
{
    public class ZooCrossPromoPopUp : PopUp
    {
        public StateLayout popupViewStateLayout;
        public CandyButton playButton;
        private CallbackVoid callback;

        private PromoGame game;

        [StateLayoutEnum]
        public enum PopUpViewState
        {
            View1 = 1,
            View2 = 2,
            View3 = 3
        }

        private const int MIN_VIEW_NUMBER = 1;
        private const int MAX_VIEW_NUMBER = 4;

        private const string POPUP_TIMESTAMP_STORAGE = "ZooCrossPromoPopUpTimestamp";

        private static long _popupTimestamp;

        private static bool _popupTimestampRead;

        /// <summary>
        /// The first get reads from storage and caches the value for the rest of the run. A set
        /// writes to storage only when the value changes, and it also marks the value as read so
        /// that a later get does not overwrite it from storage.
        /// </summary>
        public static long popupTimestamp
        {
            get
            {
                if (_popupTimestampRead == false)
                {
                    _popupTimestampRead = true;
                    _popupTimestamp = KeyValue.readLong(POPUP_TIMESTAMP_STORAGE);
                }

                return _popupTimestamp;
            }

            set
            {
                if (_popupTimestamp != value)
                {
                    _popupTimestamp = value;
                    _popupTimestampRead = true;

                    KeyValue.writeLong(POPUP_TIMESTAMP_STORAGE, _popupTimestamp);
                }
            }
        }

        private void Start()
        {
            title = Translation._("Zoo Rescue");

            signalOnClose.AddListener(onCloseClick);
        }

        private void init(PromoGame initGame, CallbackVoid initCallback)
        {
            callback = initCallback;
            game = initGame;

            // Unity's integer Range excludes its upper bound, so this yields 1, 2 or 3, matching
            // View1 to View3.
            var popupViewState = UnityEngine.Random.Range(MIN_VIEW_NUMBER, MAX_VIEW_NUMBER);

            popupViewStateLayout.setState((PopUpViewState) popupViewState);

            playButton.signalOnClick.AddListener(onPlayClick);

            popupTimestamp = TimeUtilsMS.Now;
        }

        private void onPlayClick()
        {
            IsPackageInstalled.openPackageOrInstall(game.package);
        }

        public void onCloseClick()
        {
            if (callback != null)
            {
                callback();
                callback = null;
            }
        }

        public static void createPopUp(GameScene parent, PromoGame game, CallbackVoid callback)
        {
            openPopUp<ZooCrossPromoPopUp>(parent, "ZooCrossPromoPopUp",
                delegate(ZooCrossPromoPopUp popup)
                {
                    popup.init(game, callback);
                });
        }
    }
}
