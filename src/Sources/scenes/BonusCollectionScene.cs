/*
 * Map scene of the bonus collection event, with a row of level buttons, gift prizes, an event
 * timer and a grandpa hero that walks between levels. The loading task runs init, which wires the
 * buttons, gift clicks, level states and timer from BonusCollectionManager. Before the scene is
 * visible, it derives the current and last level indexes, places the hero at the last level and
 * scrolls the view there. Once fully visible, it locks the level buttons, runs the opening
 * animation and gift steps through MiniRouteRunner, then unlocks the buttons and moves on to the
 * next level or back to level selection.
 */
using System.Collections.Generic;
using Sources.Economics.Coins;
using Sources.Economics.Coins.Routes;
using Sources.Economics.Sales.UI;
using Sources.Economics.Transactions;
using Sources.GameEvents.BonusCollection;
using Sources.GameEvents.BonusCollection.Routes;
using Sources.GameEvents.BonusCollection.UI;
using Sources.PopUps.OpenGiftPopUp;
using UnityEngine;
using NGUI_extension;

namespace Sources.scenes
{
    public class BonusCollectionScene : GameScene
    {
        /// <summary>
        /// openNextScene is set when the player taps the active level, and this object is passed on
        /// to the level and lives routes.
        /// </summary>
        public class Params
        {
            public bool openNextScene;
        }

        [Header("GUI config")]
        public GGButton coinsButton;
        public GGButton timerButton;
        public GGButton infoButton;
        public GGButton exitButton;
        public GGButton livesButton;

        public BackwardTimer backwardTimer;
        public GameObject prefabBonusGiftInfo;

        [Header("Panels")]
        public UIPanel scrollViewPanel;
        public UIScrollView scrollView;
        public UIPanel guiPanel;

        [Header("Levels config")] [SerializeField]
        private List<BonusLevelButton> levelButtons;

        [Header("Prizes config")]
        public List<BonusEventPrize> prizes;

        [Header("Heroes")]
        public Transform grandpaHeroTransform;
        public UTweenable grandpaHeroNode;

        [SerializeField] private Transform backgroundEndPoint;
        [SerializeField] private Transform backgroundStartPoint;
        public Transform scrollViewTouchTransform;
        public Transform backgroundTransform;

        /// <summary>
        /// These are zero-based indexes into levelButtons; button i is shown with number i + 1, so
        /// the current button index is nextLevelId minus one.
        /// </summary>
        private int lastLevelId;
        private int currentLevelId;
        private int nextLevelId;

        private int nextGiftId;
        private int currentGiftId;

        private const int SCROLL_BACK_DISTANCE = 1000;

        private const float GRANDPA_MOVE_DURATION = 2f;

        private Params _params;

        private Sources.GameEvents.BonusCollection.UI.BonusGiftInfoWidget currentInfoWidget;

        /// <summary>
        /// The steps run in this order when the scene becomes fully visible, and each must call its
        /// callback for the next one to start.
        /// </summary>
        private static readonly List<MiniRoute> Launch_Routes_Order = new List<MiniRoute>()
        {
            BonusSceneOpenAnimation.miniRoute,
            BonusSceneOpenGift.miniRoute,
        };

        private UTweenManager _tween;

        /// <summary>
        /// Adds the tween manager component on first use and reuses it afterward.
        /// </summary>
        private UTweenManager tween
        {
            get
            {
                if (_tween == null)
                {
                    _tween = NGUITools.AddMissingComponent<UTweenManager>(gameObject);
                }

                return _tween;
            }
        }

        protected override void onStartBeforeVisible()
        {
            // Puts the scroll view above the scene's own depth and the GUI above the scroll view,
            // so the buttons draw over the map.
            scrollViewPanel.depth = myDepth + 1;
            guiPanel.depth = myDepth + 2;

            initLevelIds();

            placeHeroGrandpaToCurrentLevel();

            scrollScene();
        }

        /// <summary>
        /// Both indexes are clamped into the button range. For example, nextLevelId 3 gives current
        /// 2 and last 1; if the manager reports level 2 as already passed, last becomes 2, so the
        /// hero starts on the current button and the opening walk does not move it.
        /// </summary>
        private void initLevelIds()
        {
            nextLevelId = BonusCollectionManager.Instance.getNextLevelId();
            currentLevelId = nextLevelId - 1;
            if (currentLevelId < 0)
            {
                currentLevelId = 0;
            }

            if (currentLevelId >= levelButtons.Count)
            {
                currentLevelId = levelButtons.Count - 1;
            }

            lastLevelId = currentLevelId - 1;

            var lastPassedLevelId = BonusCollectionManager.Instance.getLastPassedLevelId();

            // currentLevelId is less or equal to lastPassedLevelId, because we return to bonus gifts scene after playing bonus level
            if (currentLevelId <= lastPassedLevelId)
            {
                lastLevelId = lastPassedLevelId;
            }

            if (lastLevelId < 0)
            {
                lastLevelId = 0;
            }

            if (lastLevelId >= levelButtons.Count)
            {
                lastLevelId = levelButtons.Count - 1;
            }
        }

        private void initGiftIds()
        {
            currentGiftId = BonusCollectionManager.Instance.getCurrentGiftId();
            nextGiftId = BonusCollectionManager.Instance.getNextAvailableGiftId();
        }

        private void init(Params args)
        {
            _params = args;
            connectSignals();

            scrollViewPanel.Refresh();

            initGiftIds();
            initPrizes();
            initLevels();
            initTimer();
        }

        /// <summary>
        /// The level buttons stay disabled until every opening step has called back.
        /// </summary>
        protected override void onStartFullyVisible()
        {
            setEnabledButtons(false);

            var miniRouteParams = new MiniRouteParams();

            MiniRouteRunner.startMiniRoute(this, miniRouteParams, Launch_Routes_Order, afterAllAnimationsFinished);
        }

        public void hideCurrentInfoWidgetIfNeed()
        {
            if (currentInfoWidget != null)
            {
                currentInfoWidget.hide();
                currentInfoWidget = null;
            }
        }

        private void connectSignals()
        {
            coinsButton.signalOnClick.AddListener(onCoinsClick);
            timerButton.signalOnClick.AddListener(onRulesClick);
            infoButton.signalOnClick.AddListener(onRulesClick);
            exitButton.signalOnClick.AddListener(onBackClick);
            livesButton.signalOnClick.AddListener(onLivesClick);
            // Opening any popup closes an open gift info widget.
            signalOnPopUpOpened.AddListener(hideCurrentInfoWidgetIfNeed);
        }

        private void onRulesClick()
        {
            var args = new BonusLevelInfoPopUp.Params();
            args.onPlayClickAction.AddListener(openNextLevelRoute);

            BonusLevelInfoPopUp.createPopUp(this, args);
        }

        private void onLivesClick()
        {
            BonusCollectionLivesRoute.startBonusCollectionLivesRoute(this, _params, () => { });
        }

        private void onCoinsClick()
        {
            openCoinsPopUp();
        }

        private void onBackClick()
        {
            loadChooseLevelScene();
        }

        /// <summary>
        /// A null callback is replaced with an empty one before the coins route starts.
        /// </summary>
        private void openCoinsPopUp(CallbackSuccess callback = null)
        {
            callback = callback ?? delegate { };

            var param = new BuyCoinsRoute.Params(RefererCategory.BonusCollectionScene, string.Empty);
            buyCoinsRoute.startBuyCoinsRoute(param, callback);
        }

        /// <summary>
        /// Recomputes the index from the manager into a local variable rather than using the
        /// clamped field. When the index equals the button count, every button shows Done.
        /// Otherwise buttons below the index are Done, the button at the index is Active and is the
        /// only one given a click listener, and the rest are Closed. For example, nextLevelId 3
        /// with five buttons gives Done, Done, Active, Closed, Closed.
        /// </summary>
        private void initLevels()
        {
            nextLevelId = BonusCollectionManager.Instance.getNextLevelId();

            var currentLevelId = nextLevelId - 1;
            // A value above the count cannot be drawn, so the buttons are left untouched.
            if (currentLevelId > levelButtons.Count)
            {
                Debug.LogError("Level buttons on scene are less than current player level");
                return;
            }

            if (nextLevelId == 0)
            {
                Debug.LogError("nextLevelId can't be 0");
                return;
            }

            if (currentLevelId == levelButtons.Count)
            {
                for (var i = 0; i < levelButtons.Count; i++)
                {
                    levelButtons[i].init(BonusLevelButton.BonusLevelState.Done, i + 1);
                }
            }
            else
            {
                for (var i = 0; i < currentLevelId; i++)
                {
                    levelButtons[i].init(BonusLevelButton.BonusLevelState.Done, i + 1);
                }

                levelButtons[currentLevelId].init(BonusLevelButton.BonusLevelState.Active, currentLevelId + 1);
                addLevelButtonClick(currentLevelId);

                for (var i = currentLevelId + 1; i < levelButtons.Count; i++)
                {
                    levelButtons[i].init(BonusLevelButton.BonusLevelState.Closed, i + 1);
                }
            }
        }

        private void addLevelButtonClick(int id)
        {
            levelButtons[id].button.signalOnClick.AddListener(() =>
            {
                // The flag is set before the route starts, on the same params object the route
                // receives.
                _params.openNextScene = true;
                openNextLevelRoute();
            });
        }

        public void openPrize(int id, CallbackVoid callback)
        {
            prizes[id].showPrizeOpenAnimation(callback);
        }

        /// <summary>
        /// Gifts below currentGiftId are hidden, and click listeners go on the gifts from one
        /// before currentGiftId up to BONUS_COLLECTION_GIFTS. For example, currentGiftId 3 hides
        /// prizes 0 to 2 and wires prizes 2 onward.
        /// </summary>
        private void initPrizes()
        {
            for (var i = 0; i < currentGiftId; i++)
            {
                prizes[i].gameObject.SetActive(false);
            }

            var openedGiftId = currentGiftId - 1;
            if (openedGiftId < 0)
            {
                openedGiftId = 0;
            }

            for (var i = openedGiftId; i < BonusCollectionManager.BONUS_COLLECTION_GIFTS; i++)
            {
                prizes[i].signalOnClick.AddListener(onPrizeClick);
            }
        }

        /// <summary>
        /// A click toggles the info widget. With no widget open, it builds one at the prize's info
        /// anchor, converted into scroll panel space so that it moves with the map. With one
        /// already open, it closes it, even if a different prize was clicked.
        /// </summary>
        private void onPrizeClick(int listId)
        {
            if (prefabBonusGiftInfo == null)
            {
                Debug.LogError("Bonus gift info prefab is null");
                return;
            }

            if (currentInfoWidget == null)
            {
                var position = (Vector2) scrollViewPanel.transform.InverseTransformPoint(prizes[listId].infoPosition.position);
                var infoWidget = NGUITools.AddChild(scrollViewPanel.gameObject, prefabBonusGiftInfo);
                currentInfoWidget = infoWidget.GetComponent<Sources.GameEvents.BonusCollection.UI.BonusGiftInfoWidget>();

                // Prize list indexes are zero-based and gift ids are one-based.
                var giftId = listId + 1;

                var args = new Sources.GameEvents.BonusCollection.UI.BonusGiftInfoWidget.Params()
                {
                    giftId = giftId,
                    bonusGift = BonusCollectionManager.Instance.getGiftInfo(giftId),
                };

                currentInfoWidget.init(args);
                currentInfoWidget.show(position);
            }
            else
            {
                hideCurrentInfoWidgetIfNeed();
            }
        }

        private void initTimer()
        {
            backwardTimer.startTimer(BonusCollectionManager.Instance.getEndTime());
            backwardTimer.signalOnTimeUp.AddListener(hideTimer);
        }

        private void hideTimer()
        {
            backwardTimer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Scrolls the view to the hero's last level. The hero's x position in scroll panel space
        /// is negated to get the move, then a back distance is added: normally 1000. If the gap
        /// from the screen center to the map's end point exceeds 1000, that gap plus 50 is used
        /// instead. If the hero is closer than 1000 to the map's start, that smaller distance wins.
        /// For example, a gap of 1200 gives 1250, but a start distance of 400 then sets it to 400.
        /// </summary>
        private void scrollScene()
        {
            var prevPosition = levelButtons[lastLevelId].heroPosition.position;
            var scrollViewPosition = scrollViewPanel.transform.InverseTransformPoint(prevPosition);
            // Only horizontal scrolling is applied.
            scrollViewPosition.y = 0;
            scrollViewPosition.x *= -1;

            var screenCenter = 0.5f * SafeAreaScreen.width;

            var endPoint = scrollViewTouchTransform.InverseTransformPoint(backgroundEndPoint.position);

            var endPosition = endPoint.x + scrollViewPosition.x;

            var deltaToBorder = screenCenter - endPosition;

            float scrollBackDistance = SCROLL_BACK_DISTANCE;

            if (deltaToBorder >= 0)
            {
                if (deltaToBorder > SCROLL_BACK_DISTANCE)
                {
                    scrollBackDistance = deltaToBorder + 50;
                }
            }

            var startBackgroundPosition = backgroundTransform.InverseTransformPoint(prevPosition);

            var deltaToStartBackground =
                Mathf.Abs(startBackgroundPosition.x - backgroundStartPoint.localPosition.x);

            if (deltaToStartBackground < SCROLL_BACK_DISTANCE)
            {
                scrollBackDistance = deltaToStartBackground;
            }

            scrollViewPosition.x += scrollBackDistance;
            scrollView.MoveRelative(scrollViewPosition);
        }

        private void placeHeroGrandpaToCurrentLevel()
        {
            var prevPosition = levelButtons[lastLevelId].heroPosition.position;
            var scrollViewPosition = scrollViewPanel.transform.InverseTransformPoint(prevPosition);
            grandpaHeroTransform.localPosition = new Vector2(scrollViewPosition.x, grandpaHeroTransform.localPosition.y);
        }

        /// <summary>
        /// Walks the hero to the current level over GRANDPA_MOVE_DURATION seconds and then calls
        /// back. If the target is not to the right of the hero, it calls back at once, so the hero
        /// never walks backward.
        /// </summary>
        public void showOpenAnimation(CallbackVoid callback)
        {
            Vector2 currPosition = levelButtons[currentLevelId].heroPosition.position;
            Vector2 scrollViewPosition = scrollViewPanel.transform.InverseTransformPoint(currPosition);
            scrollViewPosition.y = grandpaHeroTransform.localPosition.y;

            if (scrollViewPosition.x > grandpaHeroTransform.localPosition.x)
            {
                tween.runAction(grandpaHeroNode,
                    UTweenAction.MoveTo(GRANDPA_MOVE_DURATION, scrollViewPosition).then(UTweenAction.CallFunc(callback)));
            }
            else
            {
                callback();
            }
        }

        private void afterAllAnimationsFinished()
        {
            setEnabledButtons(true);
            openNextLevelRoute();
        }

        private void setEnabledButtons(bool enabledButtons)
        {
            foreach (var level in levelButtons)
            {
                level.button.isEnabled = enabledButtons;
            }
        }

        /// <summary>
        /// The gift is spent in the manager as soon as the popup opens, and the callback waits for
        /// the popup's close signal.
        /// </summary>
        public void showOpenGiftPopUp(CallbackVoid callback)
        {
            var args = new OpenGiftPopUp.Params()
            {
                giftId = nextGiftId,
                bonusGift = BonusCollectionManager.Instance.getGiftInfo(nextGiftId),
            };

            OpenGiftPopUp.createPopUp(this, args, delegate(OpenGiftPopUp scene)
            {
                BonusCollectionManager.Instance.useGift(nextGiftId);

                scene.signalOnClose.AddListener(() => callback());
            });
        }

        private void openNextLevelRoute()
        {
            // Beyond level 8 the scene returns to level selection instead of opening a level.
            if (nextLevelId > 8)
            {
                loadChooseLevelScene();
            }
            else
            {
                openLevelRoute();
            }
        }

        private void openLevelRoute()
        {
            BonusCollectionOpenLevelRoute.startBonusCollectionOpenLevelRoute(this, _params, () => { });
        }

        private void loadChooseLevelScene()
        {
            var args = new ChooseLevelScene.Params();

            var task_list = new LoadingTaskList();
            var task = ChooseLevelScene.getLoadingTask(args);
            task_list.addTask(task, 100);
            LoadingScene.executeLoadingTaskInteractive(task_list);
        }

        /// <summary>
        /// In this class, init runs only inside this scene-open callback, so this is where _params
        /// and the button listeners get set up.
        /// </summary>
        public static LoadingTask getLoadingTask(Params args)
        {
            return getOpenSceneLoadingTask<BonusCollectionScene>("BonusCollectionScene",
                delegate(BonusCollectionScene scene)
                {
                    scene.init(args);
                });
        }
    }
}
