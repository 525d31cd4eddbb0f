/*
 * Runs the daily bonus popup. On opening it asks DailyBonusManager for the wheel sector and the
 * gift for that sector, and aims the wheel at that sector. The start button has two stages. The
 * first press spins the wheel, and the wheel's start and end signals switch the layout to the
 * wheel alone and then to the prize view. The next press grants the gift, flies each shown prize
 * slot to its scene button and closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Sources.Economics.Boosters;

namespace Sources.PopUps.DailyBonusPopUp
{
    public class DailyBonusPopUp : PopUp
    {
        public AudioClip soundOnPrize;

        public Sources.DeveloperTools.StateLayout.StateLayout popUpZoneStateLayout;

        /// <summary>
        /// The zone layout moves through these states in order: Start on opening, OnlyWheel while
        /// spinning, Prize after the wheel stops.
        /// </summary>
        [Sources.DeveloperTools.StateLayout.StateLayoutEnum]
        public enum PopUpZoneState
        {
            Start = 1,
            OnlyWheel = 2,
            Prize = 3
        }

        /// <summary>
        /// These values index prizeIcons, so that list needs at least two sprites, with coins first
        /// and lives second.
        /// </summary>
        public enum PrizeIcons
        {
            Coins = 0,
            Lives = 1
        }

        /// <summary>
        /// Set by the wheel's start signal, not by the button press; together with is_process_end
        /// it decides what the start button does.
        /// </summary>
        bool is_wheel_started;
        bool is_process_end;
        int sector;
        Sources.Economics.Transactions.BonusGift gift;

        [UnityEngine.Header ( "DailyBonusPopUp config" )][System.NonSerialized]
        public SignalVoid signalGetRewardClick = new SignalVoid();
        public List <Sprite> prizeIcons = new List<Sprite>();

        public CandyButton startButton;

        public Wheel wheel;

        public DailyBonusPrize mainPrize;

        public UTweenManager tween;

        public DailyBonusPrizeHolder prizeHolder;

        public SignalVoid signalOnGiftReceived = new SignalVoid();

        public List<DailyBonusPrize> jackpotList = new List<DailyBonusPrize>();

        /// <summary>
        /// Prize slots filled in onWheelEnd and animated in onGetRewardClick.
        /// </summary>
        readonly List<DailyBonusPrize> prizes = new List<DailyBonusPrize>();


        void init()
        {
            title = Translation._("Daily Bonus");

            startButton.signalOnClick.AddListener ( onStartClick );

            // The same sector is the wheel's target category and the key for the gift, so the
            // wheel stops on what is granted.
            sector = Sources.Economics.DailyBonus.DailyBonusManager.Instance.getDailyBonusSector();

            gift = Sources.Economics.DailyBonus.DailyBonusManager.Instance.getSectorGift(sector);

            wheel.category = sector;
            wheel.signalOnAnimationStarted.AddListener ( onWheelStart );
            wheel.signalOnWheelEnd.AddListener ( onWheelEnd );

            popUpZoneStateLayout.setState(PopUpZoneState.Start);
        }

        void onStartClick()
        {
            // On the first press the wheel's start signal fires inside startWheelAnimation, so
            // is_wheel_started is already true when this branch ends.
            if ( !is_wheel_started )
            {
                wheel.startWheelAnimation ();

                // Fires on both presses; initDailyBonusButton uses it to hide the scene's wheel
                // button.
                signalOnGiftReceived.Invoke();
            }
            else if ( is_process_end == false )
            {
                // On the second press the reward is granted only once, because onGetRewardClick
                // sets is_process_end.
                onGetRewardClick ();

                signalOnGiftReceived.Invoke();
            }
        }

        /// <summary>
        /// Runs when the spin starts, so the popup can no longer be closed by the overlay or the
        /// close button.
        /// </summary>
        void blockPopUp()
        {
            hideOnBlackOverlayClick = false;
            popUpBackground.hideCloseButton();
        }

        void onWheelStart()
        {

            is_wheel_started = true;
            popUpZoneStateLayout.setState(PopUpZoneState.OnlyWheel);

            blockPopUp();
        }

        void onWheelEnd()
        {
            startButton.buttonText = Translation._("Get reward");

            wheel.hideWheel();

            popUpZoneStateLayout.setState(PopUpZoneState.Prize);

            // The type state is reset to None first, so with a null gift the prize view shows
            // neither the simple nor the jackpot layout.
            prizeHolder.typePrizeStateLayout.setState(DailyBonusPrizeHolder.TypePrizeState.None);
            if (gift != null)
            {
                // More than one booster marks a jackpot. jackpotList[0] takes the coins, [1] the
                // lives and [2] onward one booster each, so three boosters need five slots.
                if (gift.boosters.Count > 1)
                {
                    prizeHolder.typePrizeStateLayout.setState(DailyBonusPrizeHolder.TypePrizeState.JackPot);

                    showCoinsReward(jackpotList[0], gift.coins);
                    showLivesReward(jackpotList[1], gift.unlimitedLivesTime);

                    List<Booster> keys = new List<Booster> ( gift.boosters.Keys );
                    for ( int i = 0; i < keys.Count; ++i )
                    {
                        showBoosterReward( jackpotList[ i + 2 ], keys[i], gift.boosters[keys[i]] );
                    }
                }
                else
                {
                    prizeHolder.typePrizeStateLayout.setState(DailyBonusPrizeHolder.TypePrizeState.Simple);

                    // A simple gift shows the coins when there are any; otherwise it shows only
                    // the first booster the collection enumerates.
                    if ( gift.coins > 0)
                    {
                        showCoinsReward(mainPrize, gift.coins);
                    }
                    else
                    {
                        //выводим первый бустер
                        foreach (KeyValuePair<Booster, int> kvp in gift.boosters)
                        {
                            Booster booster = kvp.Key;
                            int boostersQuantity = kvp.Value;

                            showBoosterReward( mainPrize, booster, boostersQuantity );

                            break;
                        }
                    }
                }


                SoundManager.playEffect( soundOnPrize );
            }
        }


        void showCoinsReward ( DailyBonusPrize target, int quantity )
        {
            // Only a ChooseLevelScene parent supplies a target button; anywhere else flyTo stays
            // null and the prize does not fly.
            ChooseLevelScene scene = parentScene as ChooseLevelScene;
            Transform flyTo = null;
            if ( scene != null )
            {
                flyTo = scene.coinsButton.transform;
            }

            showReward( target, (int) PrizeIcons.Coins, "x" + quantity, flyTo, false );
        }

        void showBoosterReward ( DailyBonusPrize target, Booster booster, int quantity )
        {
            ChooseLevelScene scene = parentScene as ChooseLevelScene;
            Transform flyTo = null;
            if ( scene != null )
            {
                flyTo = scene.playButton.transform;
            }

            // The booster's enum value doubles as the icon id, and showReward casts it back to
            // Booster.
            showReward ( target, (int) booster, "x" + quantity, flyTo, true );
        }

        void showLivesReward ( DailyBonusPrize target, long lives_duration )
        {
            ChooseLevelScene scene = parentScene as ChooseLevelScene;
            Transform flyTo = null;
            if ( scene != null )
            {
                flyTo = scene.livesButton.transform;
            }

            string formattedTime = TimeFormatMS.formatTimeSingleComponent(lives_duration);

            showReward( target, (int) PrizeIcons.Lives, formattedTime, flyTo, false );
        }


        void showReward ( DailyBonusPrize target, int iconId, string quantity, Transform flyTo, bool isBooster )
        {
            Sprite icon = null;
            // Boosters take their sprite from BoosterManager, while coins and lives index
            // prizeIcons by their PrizeIcons value.
            if ( isBooster )
            {
                icon = BoosterManager.Instance.getSpriteByBooster((Booster) iconId);
            }
            else
            {
                icon = prizeIcons[iconId];
            }

            target.flyTo = flyTo;

            target.setIcon( icon, quantity );


            // Every shown slot is queued here for the fly animation in onGetRewardClick.
            prizes.Add( target );
        }

        void onGetRewardClick()
        {
            // Set first, so any further start button press no longer reaches this method.
            is_process_end = true;

            if (gift != null)
            {

                Sources.Economics.DailyBonus.DailyBonusManager.Instance.getDailyBonusReward( gift );

            }



            foreach( var prize in prizes )
            {
                // Each prize flies for one second, and the popup closes after the same one-second
                // wait below.
                prize.showFlyAnimation(tween, 1.0f );
            }


            startButton.gameObject.SetActive(false);

            EachSecond.waitSeconds(1.0f, ()  => {
                hideInitiated();
            });
        }

        void onGetButtonClick()
        {
            // Does nothing until onGetRewardClick has set is_process_end.
            if ( is_process_end )
            {
                signalGetRewardClick.Invoke();

                hide ();
            }
        }


        public static void createPopUp ( GameScene parent, Callback <DailyBonusPopUp> callback )
        {
            // init runs before the caller's callback, so the title, wheel target and listeners are
            // ready when the caller subscribes.
            openPopUp<DailyBonusPopUp>( parent, "DailyBonusPopUp",
                                               popup =>
                                               {
                                                  popup.init ();

                                                   callback(popup);
                                               } );
        }

        public static void initDailyBonusButton( ChooseLevelScene scene )
        {
            // Outside bonus time the wheel button is just hidden. During bonus time every press of
            // it opens a new popup.
            if ( Sources.Economics.DailyBonus.DailyBonusManager.Instance.isDailyBonusTime() )
            {
                scene.wheelButton.signalOnClick.AddListener(()  => {

                    createPopUp( scene, popup =>
                    {
                        popup.signalOnGiftReceived.AddListener(   () =>
                        {
                            // The button hides on the popup's first start press, as soon as the
                            // spin begins.
                            scene.wheelButton.gameObject.SetActive(false);
                        });
                    });

                } );
            }
            else
            {
                scene.wheelButton.gameObject.SetActive(false);
            }
        }
    }
}
