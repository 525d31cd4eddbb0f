/*
 * Runs the pre-level popup. createPopUp gets the decorator from the level and then calls init,
 * which picks the layout state from Params.mode, shows or hides the grow-up event bar and applies
 * hard-level styling. initDesign then wires the button for that mode, the starting boosters and
 * the aim icons, and the decorator adjusts the popup last. Play and retry clicks both go through
 * useSelectedBoosters, which spends the selected boosters through BoosterManager and calls back to
 * raise signalPlayClick or signalRetryClick and hide. The _callback_called flag makes that happen
 * at most once per popup, and bonus-collection state is applied separately through
 * initBonusCollectionEvent.
 */
using System;
using System.Collections.Generic;
using Sources.common.eventBar;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Boosters;
using Sources.Economics.Boosters.Routes;
using Sources.Economics.GrowUpEvent;
using Sources.Economics.Lives;
using Sources.Economics.Transactions;
using Sources.GameEvents.BonusCollection;
using Sources.Platform;
using Sources.Platform.Analytics;
using UnityEngine;

namespace Sources.PopUps.LevelPopUp
{
    public class LevelPopUp : PopUp
    {
        public GrowUpEventBar growUpEventBar;

        [Header("Common PopUp Elements")]
        public Sprite hardLevelBackground;

        public StartingBoosterPanel startingBoosterPanel;
        public Transform tutorialArrow;

        [Header("Titles")] public UILabel popupTitle;
        public Transform aimIconTransform;
        public UI2DSprite boosterIconSprite;
        public CandyLabel boosterTitleLabel;
        public CandyLabel boosterDescriptionLabel;
        public CandyLabel unlimitedLivesLabel;
        public List<UI2DSprite> aimsIcons;

        [Header("Buttons")] public CandyButton playButton;
        public CandyButton loseRetryButton;
        public CandyButton quitRetryButton;

        [Header("State Layouts")]
        public StateLayout popUpStateLayout;

        public StateLayout boosterDescriptionStateLayout;
        public StateLayout aimStateLayout;

        [Header("Bonus Collection")] public List<GrowUpEventGift> bonusCollectionGifts;
        public UIProgressBar bonusCollectionProgressBar;

        /// <summary>
        /// Each of these is raised at most once, from the booster callback, just before the popup
        /// hides.
        /// </summary>
        public readonly SignalVoid signalPlayClick = new SignalVoid();
        public readonly SignalVoid signalRetryClick = new SignalVoid();

        private LevelPopUp.Params _params;

        /// <summary>
        /// Holds the list handed to the booster callback, which is empty when nothing was selected
        /// or when lives did not allow starting the level.
        /// </summary>
        private List<Booster> selected_boosters = new List<Booster>();

        public List<Booster> selectedBoosters => selected_boosters;

        private bool share_done;

        /// <summary>
        /// Set inside the booster callback, so a second click or a second callback cannot raise a
        /// play or retry signal again.
        /// </summary>
        private bool _callback_called;

        /// <summary>
        /// Needs args.levelPopUpDecorator to be set already, because it is called on the last step;
        /// createPopUp sets it before calling init.
        /// </summary>
        private void init(LevelPopUp.Params args)
        {
            _params = args;
            // The event bar is considered only for main levels and is switched off for every other
            // kind of level.
            if (_params.level.isMainLevel())
            {
                showEventBar();
            }
            else
            {
                growUpEventBar.gameObject.SetActive(false);
            }

            // The layout state comes straight from the mode; the OpenBonusCollection contents are
            // filled later by initBonusCollectionEvent.
            popUpStateLayout.setState(args.mode);
            boosterDescriptionStateLayout.setState(BoosterDescription.Hidden);

            if (_params.tutorialMode)
            {
                popUpHolder.forceFadeIn = true;
            }

            // Hard styling needs both LevelManager's hard-level check and the level's own
            // canBeHard; only then is the background swapped and the title turned white.
            bool hard_level = LevelManager.Instance.isHardLevel(_params.level);
            title = _params.level.getLevelPopUpTitle();

            if (hard_level && _params.level.canBeHard())
            {
                if (hardLevelBackground != null)
                {
                    popUpHolder.setBackground(hardLevelBackground);
                }

                popupTitle.color = new Color32(255, 255, 255, 255);
            }

            initDesign();
            // Runs after all other setup, so the decorator sees and can override the finished
            // popup.
            _params.levelPopUpDecorator.initPopUp(this);
        }

        private void initDesign()
        {
            // Starting boosters are set up only in these three modes; in OpenBonusCollection no
            // booster panel and no click listener are wired.
            if (_params.mode == Mode.OpenLevel || _params.mode == Mode.LoseLevel ||
                _params.mode == Mode.Quit)
            {
                initStartBoosters();
            }

            if (_params.mode == Mode.OpenLevel)
            {
                playButton.signalOnClick.AddListener(onPlayClick);
            }
            else if (_params.mode == Mode.LoseLevel)
            {
                loseRetryButton.signalOnClick.AddListener(onRetryClick);
            }
            else if (_params.mode == Mode.Quit)
            {
                quitRetryButton.signalOnClick.AddListener(onRetryClick);
            }

            if (_params.mode == Mode.OpenLevel)
            {
                initAimsIcons();
            }

            // This forces the arrow on whenever playerNextLevel is 5 or lower, whatever the caller
            // passed, and it writes the flag back into the shared Params object.
            if (LevelManager.Instance.playerNextLevel <= 5)
            {
                _params.showTutorialArrow = true;
            }

            if (_params.showTutorialArrow)
            {
                tutorialArrow.gameObject.SetActive(true);
            }
            else
            {
                tutorialArrow.gameObject.SetActive(false);
            }

            // Only replaces the label when lives are unlimited; otherwise the label keeps its
            // existing text.
            if (LifeManager.Instance.isUnlimitedLives())
            {
                unlimitedLivesLabel.text = "∞";
            }

            logPopUpOpenEvent();
        }

        /// <summary>
        /// Keeps one icon per aim type hash and preserves the order in which types first appear;
        /// for aim parts of types A, B, A the result is the icons for A and B.
        /// </summary>
        private List<Sprite> getUniqueAimsIcons(AimList aimList)
        {
            List<Sprite> icons = new List<Sprite>();
            HashSet<int> types = new HashSet<int>();

            foreach (var aimPart in aimList.aimParts)
            {
                int hash = aimPart.getTypeHash();
                if (types.Contains(hash))
                {
                    continue;
                }

                types.Add(hash);

                string name = aimPart.getIconName();
                var icon = GlobalIconStorage.Instance.aimIcons.getIcon(name);
                icons.Add(icon);
            }

            return icons;
        }

        private void initAimsIcons()
        {
            int size = 0;

            var sprites = getUniqueAimsIcons(_params.level.levelInfo.tasks);

            // Caps the count at four, the largest AimsMode value. For example, six unique icons
            // give state Four and fill only the first four slots, which needs aimsIcons to hold at
            // least four entries.
            if (sprites.Count > 4)
            {
                size = 4;
            }
            else
            {
                size = sprites.Count;
            }

            aimStateLayout.setState((AimsMode) size);
            for (int i = 0; i < size; i++)
            {
                aimsIcons[i].sprite2D = sprites[i];
            }
        }

        /// <summary>
        /// Passes straight through to updateGoalDescription, which sets the icon and both labels
        /// together.
        /// </summary>
        private void setGoalDescription(DescriptionInfo description, Sprite sp)
        {
            updateGoalDescription(description, sp);
        }

        private void setGoalIcon(Sprite sp)
        {
            boosterIconSprite.sprite2D = sp;
        }

        private void updateGoalDescription(DescriptionInfo description, Sprite sp)
        {
            setGoalIcon(sp);
            boosterTitleLabel.text = description.title;
            boosterDescriptionLabel.text = description.description;
        }

        private void initStartBoosters()
        {
            List<Booster> startingBoosters = BoosterManager.Instance.getStartingBoosters();
            startingBoosterPanel.createStartingBoosterPanel(startingBoosters);
            startingBoosterPanel.signalBuyBooster.AddListener(onBuyBooster);
            startingBoosterPanel.signalBoosterActivated.AddListener(onBoosterActivated);
            startingBoosterPanel.signalBoosterDeactivated.AddListener(onBoosterDeactivated);
        }

        /// <summary>
        /// Ignored once a callback has fired or hiding has begun, which blocks repeat clicks during
        /// the close animation.
        /// </summary>
        void onRetryClick()
        {
            if (_callback_called || hideStarted)
            {
                return;
            }

            useSelectedBoosters(delegate(List<Booster> boosters)
            {
                selected_boosters = boosters;
                if (!_callback_called)
                {
                    _callback_called = true;
                    signalRetryClick.Invoke();
                    hide();
                }
            });
        }

        private delegate void CallbackUsedBoosters(List<Booster> boosters);

        /// <summary>
        /// Calls back in three cases: with no selection (and active boosters cleared), with an
        /// empty list when lives do not allow starting, or with the spent boosters. When
        /// useMultipleBoosters fails the callback never runs, so the popup stays open for another
        /// attempt.
        /// </summary>
        private void useSelectedBoosters(CallbackUsedBoosters callback)
        {
            List<Booster> boosters = startingBoosterPanel.getSelectedBoosters();
            if (boosters.Count == 0)
            {
                BoosterManager.Instance.setActiveBoosters(new List<Booster>());
                callback(boosters);
                return;
            }

            // Here the level proceeds without boosters, and none are spent, when LifeManager
            // refuses to start it.
            if (!LifeManager.Instance.canStartLevel())
            {
                callback(new List<Booster>());
                return;
            }

            if (BoosterManager.Instance.useMultipleBoosters(boosters))
            {
                BoosterManager.Instance.setActiveBoosters(boosters);
                callback(boosters);
            }
            else
            {
                uncheckAllBoosters();
            }
        }

        /// <summary>
        /// The analytics step is logged before boosters are spent, so it is recorded even if
        /// spending them fails.
        /// </summary>
        void onPlayClick()
        {
            if (_callback_called || hideStarted)
            {
                return;
            }

            // The level 3 play press is logged at this point, before the boosters are checked.
            logPopUpPlayLevelEvent();
            useSelectedBoosters(delegate(List<Booster> boosters)
            {
                selected_boosters = boosters;
                if (!_callback_called)
                {
                    _callback_called = true;
                    signalPlayClick.Invoke();
                    hide();
                }
            });
        }

        /// <summary>
        /// Shows the description panel, filled with BoosterManager's title and text and with the
        /// icon from the panel's button for this booster.
        /// </summary>
        void onBoosterActivated(Booster boosterItem)
        {
            boosterDescriptionStateLayout.setState(BoosterDescription.Visible);
            BoosterInfo description = BoosterManager.Instance.getBoosterDescription(boosterItem);
            DescriptionInfo descriptionInfo = new DescriptionInfo
            {
                title = description.title,
                description = description.description
            };
            Sprite icon = startingBoosterPanel.getBoosterButton(boosterItem).getIcon();
            setGoalDescription(descriptionInfo, icon);
        }

        void onBoosterDeactivated(Booster id)
        {
            boosterDescriptionStateLayout.setState(BoosterDescription.Hidden);
        }

        /// <summary>
        /// Starts the purchase flow with the start-level-popup referer. On success it clicks the
        /// booster in the panel again, which selects it if its quantity is now above zero.
        /// </summary>
        void onBuyBooster(Booster boosterItem)
        {
            BuyBoosterRoute.Params buyParams =
                new BuyBoosterRoute.Params(RefererCategory.StartLevelPopUp, string.Empty);

            parentScene.buyBoosterRoute.startBuyBoosterRoute(
                boosterItem,
                buyParams,
                delegate(bool success)
                {
                    if (success)
                    {
                        startingBoosterPanel.onBoosterClick(boosterItem);
                    }
                }
            );
        }

        /// <summary>
        /// In Quit mode a failed booster use keeps the player's current selection; in the other
        /// modes every checkbox is cleared.
        /// </summary>
        void uncheckAllBoosters()
        {
            if (_params.mode != Mode.Quit)
            {
                startingBoosterPanel.uncheckAll();
            }
        }

        /// <summary>
        /// The bar widget is made transparent first. It is shown with a 0.5 fade only during a
        /// grow-up event in OpenLevel mode, and it is hidden again when the popup closes.
        /// </summary>
        void showEventBar()
        {
            UIWidget widget = growUpEventBar.gameObject.GetComponent<UIWidget>();
            widget.alpha = 0f;

            if (GrowUpEventManager.Instance.isGrowUpEventNow() && _params.mode == Mode.OpenLevel)
            {
                growUpEventBar.init(LevelManager.Instance.playerNextLevel, -1);
                growUpEventBar.show(0.5f);
                signalOnClose.AddListener(delegate { growUpEventBar.hide(0.1f); });
            }
            else
            {
                growUpEventBar.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Records a first-session step only when main level 2 is opened in OpenLevel mode.
        /// </summary>
        void logPopUpOpenEvent()
        {
            if (!_params.level.isMainLevel())
            {
                return;
            }

            LevelInfo levelInfo = _params.level.levelInfo;

            if (_params.mode == LevelPopUp.Mode.OpenLevel)
            {
                if (levelInfo.levelId == 2)
                {
                    FirstSession.logFirstSessionStep(FirstSessionEvent.Level2_PopUp_Opened);
                }
            }
        }

        /// <summary>
        /// Called from outside after creation and switches the layout to the bonus view. Progress
        /// is (next level id - 1) / 8; for example, next level 5 gives 4 / 8 = 0.5. Each gift whose
        /// level is at or below that value shows as received, so bonusCollectionGifts needs at
        /// least as many entries as BONUS_GIFTS_LEVELS.
        /// </summary>
        public void initBonusCollectionEvent()
        {
            popUpStateLayout.setState(Mode.OpenBonusCollection);
            int[] levels = BonusCollectionManager.BONUS_GIFTS_LEVELS;

            int playerLevel = BonusCollectionManager.Instance.getNextLevelId() - 1;
            bonusCollectionProgressBar.value = playerLevel / 8f;

            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i] <= playerLevel)
                {
                    bonusCollectionGifts[i].eventGiftStateLayout.setState(GrowUpEventGift.EventGiftState.Received);
                }
                else
                {
                    bonusCollectionGifts[i].eventGiftStateLayout.setState(GrowUpEventGift.EventGiftState.ToReceive);
                }
            }
        }

        /// <summary>
        /// Records a first-session step only when the play button is pressed for main level 3.
        /// </summary>
        void logPopUpPlayLevelEvent()
        {
            if (!_params.level.isMainLevel())
            {
                return;
            }

            LevelInfo levelInfo = _params.level.levelInfo;

            if (levelInfo.levelId == 3)
            {
                FirstSession.logFirstSessionStep(FirstSessionEvent.Level3_PressPlayInPopUp);
            }
        }

        /// <summary>
        /// Values start at 1, so each value equals the number of aim icons shown.
        /// </summary>
        [StateLayoutEnum]
        public enum AimsMode
        {
            One = 1,
            Two,
            Three,
            Four
        }

        /// <summary>
        /// Quit is set explicitly to 3, so no member has the value 2 and OpenBonusCollection
        /// becomes 4.
        /// </summary>
        [StateLayoutEnum]
        public enum Mode
        {
            OpenLevel,
            LoseLevel,
            Quit = 3,
            OpenBonusCollection
        }

        [StateLayoutEnum]
        public enum BoosterDescription
        {
            Visible,
            Hidden
        }

        public class Params
        {
            public ILevelInfoExtra level;
            public ILevelPopUpDecorator levelPopUpDecorator;
            public Mode mode;
            public bool showTutorialArrow;
            public bool tutorialMode;
        }

        private class DescriptionInfo
        {
            public string title;
            public string description;
        }

        /// <summary>
        /// Opens the "LevelPopUp" popup. Once it exists, the method sets the decorator, runs init
        /// and then hands the popup to the caller.
        /// </summary>
        public static void createPopUp(GameScene parent, LevelPopUp.Params args, PopUp.Callback<LevelPopUp> callback)
        {
            PopUp.openPopUp<LevelPopUp>(parent, "LevelPopUp", delegate(LevelPopUp popup)
            {
                args.levelPopUpDecorator = args.level.getLevelPopUpDecorator();
                popup.init(args);
                callback(popup);
            });
        }
    }
}
