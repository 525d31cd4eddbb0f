/*
 * Reward popup that shows the coins earned and, depending on its Params, either Collect and More
 * buttons or Collect alone. createPopUp opens its scene and runs init before the caller's
 * callback, so labels and listeners are in place when the caller receives the popup.
 */
using Sources.DeveloperTools.StateLayout;
using UnityEngine;

namespace Sources.PopUps.RewardedVideoPopUp
{
    public class RewardedVideoPopUp : PopUp
    {
        [StateLayoutEnum]
        public enum ButtonsMode
        {
            Standart,
            NoMore
        }

        public CandyLabel coinsLabel;

        [Header("Buttons")]
        public GGButton buttonCollect;
        public GGButton buttonMore;
        public StateLayout stateLayout;

        [System.NonSerialized]
        public SignalVoid signalOnWatchMore = new SignalVoid();

        private Params _params;

        private void init(Params args)
        {
            _params = args;
            title = Translation._("Congratulations");
            // For a coinsReward of 50 the label reads "+50".
            coinsLabel.text = "+" + _params.coinsReward;

            initDesign();
        }

        private void initDesign()
        {
            if (_params.showWatchMore){
                stateLayout.setState(ButtonsMode.Standart);
            }
            else{
                stateLayout.setState(ButtonsMode.NoMore);
            }

            if (_params.showWatchMore)
            {
                // The More button is tied to signalOnWatchMore and does not close the popup here;
                // Collect closes it in both modes and raises signalOnClose.
                ExtendUnityEvent.AddListener(buttonMore.signalOnClick, signalOnWatchMore);
                buttonCollect.signalOnClick.AddListener(onConfClick);
            }
            else
            {
                buttonCollect.signalOnClick.AddListener(onConfClick);
            }
        }

        public static void createPopUp(GameScene parent, Params args, Callback<RewardedVideoPopUp> callback = null)
        {
            openPopUp<RewardedVideoPopUp>(parent, "RewardedVideoPopUp", delegate (RewardedVideoPopUp popup) {
                popup.init(args);
                if (callback != null)
                {
                    callback(popup);
                }
            });
        }

        private void onConfClick()
        {
            hideInitiated();
        }

        /// <summary>
        /// Filled by the caller; showWatchMore picks the layout state and decides whether More gets
        /// a listener.
        /// </summary>
        public class Params
        {
            public int coinsReward;
            public bool showWatchMore;
        }
    }
}
