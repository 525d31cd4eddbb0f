/*
 * Offers the player ways to get lives: ask friends, refill for coins, a rewarded video or inviting
 * friends. Each of these raises its signal once and closes the popup. createPopUp picks the mode
 * from LifeManager and PaymentsManager, and setMode then sets the title, the pulsing button and
 * the layout state. The refill action can be replaced by assigning hookRefillLives.
 */
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Lives;
using Sources.Economics.Transactions;
using UnityEngine;

namespace Sources.PopUps.LivesPopUp
{
    public class LivesPopUp : PopUp
    {
        [Header("LivesPopUp config")]
        public CandyButton askFriendsButton;

        public CandyButton refillButton;
        public CandyButton rewardButton;
        public CandyButton inviteFriendsButton;

        public StateLayout stateLayout;
        public CallbackVoid hookRefillLives;

        public SignalVoid signalAskLivesClick = new SignalVoid();
        public SignalVoid signalRefillLivesClick = new SignalVoid();
        public SignalVoid signalShowRewardedClick = new SignalVoid();
        public SignalVoid signalInviteFriendsClick = new SignalVoid();

        /// <summary>
        /// forceFadeIn is cleared before base.Awake runs, so the base setup sees the new value.
        /// </summary>
        public override void Awake()
        {
            popUpHolder.forceFadeIn = false;
            base.Awake();
        }

        /// <summary>
        /// The refill button shows the coin price of LifeManager's refill product.
        /// </summary>
        void Start()
        {
            askFriendsButton.signalOnClick.AddListener(onAskFriendsClick);
            InnerProduct product = LifeManager.Instance.refillLivesProduct;
            refillButton.setCoinsQuantity(product.coinsPrice);
            refillButton.signalOnClick.AddListener(onRefillClick);

            rewardButton.signalOnClick.AddListener(onRewardedClick);
            inviteFriendsButton.signalOnClick.AddListener(onInviteFriendsClick);
        }

        /// <summary>
        /// The hideStarted check makes sure a click during the close animation cannot raise the
        /// signal again.
        /// </summary>
        void onAskFriendsClick()
        {
            if (!hideStarted)
            {
                signalAskLivesClick.Invoke();
                hide();
            }
        }

        /// <summary>
        /// When hookRefillLives is set, it replaces signalRefillLivesClick entirely; the popup
        /// hides in either case.
        /// </summary>
        void onRefillClick()
        {
            if (!hideStarted)
            {
                if (hookRefillLives != null)
                {
                    hookRefillLives();
                }
                else
                {
                    signalRefillLivesClick.Invoke();
                }

                hide();
            }
        }

        void onRewardedClick()
        {
            if (!hideStarted)
            {
                signalShowRewardedClick.Invoke();
                hide();
            }
        }

        void onInviteFriendsClick()
        {
            if (!hideStarted)
            {
                signalInviteFriendsClick.Invoke();
                hide();
            }
        }

        [StateLayoutEnum]
        public enum Mode
        {
            Full,
            Unlimited,
            NotFullVideo,
            NotFullNoVideo
        }

        /// <summary>
        /// In Full and Unlimited modes the invite button pulses. In both NotFull modes the refill
        /// button pulses and the title reads "Get more lives".
        /// </summary>
        void setMode(Mode mode)
        {
            if (mode == Mode.Full)
            {
                title = Translation._("Get more lives");
                inviteFriendsButton.gameObject.AddComponent<AnimationPulseBigSmall>();
            }
            else
            if (mode == Mode.Unlimited)
            {
                title = Translation._("Lives");
                inviteFriendsButton.gameObject.AddComponent<AnimationPulseBigSmall>();
            }
            else
            {
                title = Translation._("Get more lives");
                refillButton.gameObject.AddComponent<AnimationPulseBigSmall>();
            }

            stateLayout.setState(mode);
        }

        /// <summary>
        /// Checks in priority order: unlimited, full, rewarded video available, otherwise no video.
        /// Unlimited and full lives together therefore give Unlimited.
        /// </summary>
        static Mode getCurrentMode()
        {
            LifeManager life_manager = LifeManager.Instance;

            if (life_manager.isUnlimitedLives())
            {
                return Mode.Unlimited;
            }

            if (life_manager.isFullLife())
            {
                return Mode.Full;
            }

            if (PaymentsManager.Instance.isLiteRewardedVideoAvailableForPlayer())
            {
                return Mode.NotFullVideo;
            }

            return Mode.NotFullNoVideo;
        }

        public static void createPopUp(GameScene parent, PopUp.Callback<LivesPopUp> callback)
        {
            PopUp.openPopUp<LivesPopUp>(parent, "LivesPopUp", delegate(LivesPopUp popup)
            {
                popup.setMode(getCurrentMode());
                callback(popup);
            });
        }
    }
}
