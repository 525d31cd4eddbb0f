/*
 * Runs the farm map scene: it draws the world, runs the top and bottom UI, plays the
 * start-of-visit routes and sends the player from the map into levels. getLoadingTask opens the
 * scene and calls init with the caller's Params. getBeforeStartLoadingTask connects signals, then
 * queues world drawing and button setup. Once the scene is fully visible, showOnLaunch either runs
 * the caller's customRoute or runs the launch mini-routes, then the in-game routes, then one
 * launch pop-up picked from Params. Task and dialog signals fade the UI panels out and back in,
 * and isTaskActive keeps them hidden for the length of a task. Level pop-ups check lives before
 * they open, and pressing play spends a life through livesRoute before LevelScene opens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Sources.Economics.GrowUpEvent.Routes;
using Sources.Economics.Boosters;
using Sources.Economics.Transactions.Routes;
using Sources.Economics.Lives;
using Sources.Economics.Lives.Routes;
using Sources.Economics.Sales;
using Sources.Economics.Sales.Routes;
using Sources.Economics.PiggyEvent.UI;
using Sources.Economics.PiggyEvent.Routes;
using Sources.Economics.Sales.UI;
using Sources.GameEvents.BonusCollection;
using Sources.GameEvents.BonusCollection.Routes;
using Sources.PopUps;
using Sources.PopUps.FarmFriendsPopUp;
using Sources.PopUps.TaskPopUp;
using Sources.PopUps.PlayerProfilePopUp;
using Sources.PopUps.LevelPopUp;
using Sources.PopUps.DailyBonusPopUp;
using Sources.Platform.Social.Requests;
using Sources.Platform.Social.Routes;
using Sources.Platform.Pushes;
using Sources.Platform.Pushes.Routes;
using Sources.Platform.CrossPromo.Routes;
using Sources.World.Map.Viewer;
using Sources.World.Tasks;
using Sources.World.Tasks.Routes;
using Sources.World.Tasks.UI;
using Sources.Economics.Transactions;
using Sources.Builder.Orders;
using Sources.Builder.Orders.Routes;
using Sources.Builder.FarmLevel.Routes;
using Sources.Economics.Crystals.Routes;
using Sources.Economics.Coins.Routes;

public class ChooseLevelScene : GameScene
{
    /// <summary>
    /// When true, hideSceneLowerUI(false) leaves the bottom panel hidden. onDialogFinished still
    /// fades it back in.
    /// </summary>
    public bool lowerUIPanelAlwaysHidden = false;
    
    public AudioClip Sound_Background;

    [Header("TopPanel")]
    [SerializeField] public GGButton livesButton;
    [SerializeField] public GGButton coinsButton;
    [SerializeField] public GGButton crystalsButton;
    [SerializeField] public GGButton starsButton;
    [SerializeField] public GGButton playerAvatarButton;
    [SerializeField] public GGButton farmFriendsButton;
    [SerializeField] public ChildPrefab saleIconPlace;
    [SerializeField] public GGButton ordersButton;
    /// <summary>
    /// Made at runtime by instantiateSaleIcon. initSaleButton hides it and sets it to null when no
    /// sale is active.
    /// </summary>
    [NonSerialized] public SaleIcon saleIcon;

    [SerializeField] public TaskIcon taskIcon;
    [SerializeField] public UIPanel UIZone;
    [SerializeField] public UIPanel UIZoneBottom;
    [SerializeField] public UIPanel RightPanelZone;
    [SerializeField] public RightPanel rightPanel;
    [SerializeField] public PlayButton playButton;

    [Header("Tutorial")]
    [SerializeField] public GameObject levelTutorialCircle;

    [Header("Wheel")]
    [SerializeField] public GGButton wheelButton;

    [Header("Piggy Bank")]
    [SerializeField] public PiggyEventSticker piggyEventSticker;

    [Header("Bonus Collection")]
    [SerializeField] public BonusEventSticker bonusEventSticker;

    [Header("Map")]
    [SerializeField] public Sources.World.Dialogs.Viewer.MainDialogViewer dialogViewer;
    [SerializeField] public Sources.World.Tasks.Viewer.TasksActionViewer actionViewer;
    [SerializeField] public Sources.World.Map.Viewer.WorldRenderer worldRenderer;
    [SerializeField] public UTweenable uiPanel1;
    [SerializeField] public UTweenable uiPanel2;
    [SerializeField] public UTweenable uiPanelBottom;
    [SerializeField] public UTweenManager tween;
    
    /// <summary>
    /// Caller options for what the scene shows first. showLaunchPopUps checks showNextLevel, then
    /// showLifePopUp, then openFriendsPopUp, so at most one of them opens. A non-null customRoute
    /// replaces the whole start sequence.
    /// </summary>
    public class Params
    {
        
        public bool    showLifePopUp     = false;
        public bool    showNextLevel     = false;
        public bool    hasJustWonLevel   = false;
        /// <summary>
        /// Read only on the showNextLevel path when there are no new tasks. An id with no matching
        /// level opens the in-progress pop-up instead.
        /// </summary>
        public int     nextLevelId;
        public bool    openFriendsPopUp  = false;

        public Callback<ChooseLevelScene> customRoute = null;
        
    }
    
    [NonSerialized]
    public Params _params;

    /// <summary>
    /// Runs in the scene callback of getLoadingTask, so _params is set before showOnLaunch reads
    /// it.
    /// </summary>
    private void init(Params args)
    {
        _params = args;
        
        cancelConstructionPushIfNecessary();
    }

    /// <summary>
    /// Cancels the construction push of every timed task that finishes less than five hours from
    /// now, or has already finished, since that difference is then negative.
    /// </summary>
    private void cancelConstructionPushIfNecessary()
    {

        var timerInfos = WorldHolder.Instance.getTimerGroups(Api.Instance.currentPlayer.completedTasks);
        foreach (var timerInfo in timerInfos.Values)
        {
            // 5 * 60 * 60 * 1000 = 18,000,000 ms, which is five hours. The long literal keeps the
            // product in long arithmetic.
            if (timerInfo.finishedAtTime - TimeUtilsMS.Now < (5 * 60 * 60) * 1000L
                && timerInfo.task != null)
            {
                PushNotificationsManager.cancelConstructionPushNotification(timerInfo.task.taskId);
            }
        }
    }

    /// <summary>
    /// Runs after the start routes. It opens at most one pop-up, with next level first, then lives,
    /// then friends.
    /// </summary>
    private void showLaunchPopUps()
    {
        if (_params.showNextLevel)
        {
            afterLevelRoute();
        }
        else if (_params.showLifePopUp)
        {
            onLivesClick();
        }
        else if (_params.openFriendsPopUp)
        {
            onFarmFriendsClick();
        }

    }

    /// <summary>
    /// New tasks take priority: the tasks pop-up opens in place of the next-level pop-up.
    /// </summary>
    private void afterLevelRoute()
    {

        if (TaskManager.Instance.hasNewTasks())
        {
            openTasksPopUp();
        }
        else
        {
            openNextLevelPopUp();
        } 
        
    }

    /// <summary>
    /// One-shot flag: the next call to openTasksPopUp clears it and returns, so exactly one tasks
    /// pop-up is skipped.
    /// </summary>
    public bool noNextTaskPopUp = false;

    public void openTasksPopUp()
    {

        if (noNextTaskPopUp)
        {
            noNextTaskPopUp = false;
            return;
        }
        
        // The in-game routes (farm level-up, new-day tasks) run first, and the tasks pop-up opens
        // only after they finish.
        showInGameRoutes(()=>{ TaskPopUp.showTasksPopUp(new TaskPopUp.Params(), this); });
        
    }

    /// <summary>
    /// LevelManager returns null for an id with no level, for example past the last built level,
    /// and that case shows the in-progress pop-up.
    /// </summary>
    private void openNextLevelPopUp()
    {

        int nextLevelId = _params.nextLevelId;
        LevelInfo level = LevelManager.Instance.getLevelById(nextLevelId);


        if (level == null)
        {
            onCollectionInProgressClick();
        }
        else
        {
            onLevelClick(nextLevelId);
        }
    }

    private void onCollectionInProgressClick()
    {
        // The cross-promo check runs once the in-progress pop-up calls back.
        InWorkPopUp.create(this, showPromoIfHas);
    }

    private void showPromoIfHas()
    {
        CrossPromoRoute.showPromo(this, () => { });
    }

    /// <summary>
    /// Stacks the layers from the builder UI up to the dialog viewer. With depth 10: builder 11,
    /// both UI zones 12, right panel zone 13, right panel 14, action viewer 15, dialog viewer 16.
    /// </summary>
    protected override void onSetSceneDepth(int depth)
    {
        worldRenderer.builderUiRoot.depth = depth+1;
        
        UIZone.depth = depth + 2;
        UIZoneBottom.depth = depth + 2;
        RightPanelZone.depth = depth + 3;
        rightPanel.setDepth(depth + 4);
        
        actionViewer.depth = depth + 5;
        dialogViewer.depth = depth + 6;
    }

    /// <summary>
    /// Called from getBeforeStartLoadingTask before the world is drawn. Task start and finish reuse
    /// the dialog hide and show, and both pop-up opening and the right panel opening notify
    /// worldRenderer.
    /// </summary>
    private void connectSignals()
    {
        actionViewer.signalOnTaskStarted.AddListener(onTaskStarted);
        actionViewer.signalOnTaskFinished.AddListener(onTaskFinished);
        actionViewer.hookOnTaskFinished = TutorialManager.onTaskFinished;

        dialogViewer.worldRenderer = worldRenderer;
        dialogViewer.signalOnDialogStarted.AddListener(onDialogStarted);
        dialogViewer.signalOnDialogFinished.AddListener(onDialogFinished);
        
        worldRenderer.signalHideSceneUI.AddListener(hideSceneLowerUI);
        
        signalOnPopUpOpened.AddListener(worldRenderer.onWindowOpened);
        
        rightPanel.signalOnOpened.AddListener(worldRenderer.onWindowOpened);
        
        this.rightPanel.settingsPanel.signalLogOut.AddListener(socialLogOut);
        this.rightPanel.settingsPanel.signalLogIn.AddListener(socialLogIn);

        livesButton.signalOnClick.AddListener(onLivesClick);
        coinsButton.signalOnClick.AddListener(onCoinsClick);
        crystalsButton.signalOnClick.AddListener(onCrystalsClick);
        starsButton.signalOnClick.AddListener(onStarsClick);
        playerAvatarButton.signalOnClick.AddListener(onPlayerAvatarClick);
        ordersButton.signalOnClick.AddListener(onOrdersClick);
        farmFriendsButton.signalOnClick.AddListener(onFarmFriendsClick);
    }

    /// <summary>
    /// True between a task's start and finish signals. While it is set, onDialogFinished does
    /// nothing, so a dialog that ends during a task leaves the panels hidden.
    /// </summary>
    private bool isTaskActive;

    private void onTaskStarted()
    {
        onDialogStarted();
        isTaskActive = true;
    }
    
    private void onTaskFinished()
    {
        // Cleared before onDialogFinished runs, because that method returns early while the flag
        // is set and would leave the panels hidden.
        isTaskActive = false;
        onDialogFinished();
        refreshOrdersButton();
        
    }
    
    /// <summary>
    /// Shows the orders button only when OrdersManager reports orders unlocked. It is rechecked at
    /// button setup and after each finished task.
    /// </summary>
    private void refreshOrdersButton()
    {
        if (OrdersManager.Instance.isOrdersUnlocked())
            ordersButton.gameObject.SetActive(true);
        else
            ordersButton.gameObject.SetActive(false);
    }
    
    private void refreshFarmFriendsButton()
    {
        farmFriendsButton.gameObject.SetActive(true);
    }

    private LoadingTask getDrawWorldTask()
    {
        return worldRenderer.getDrawAllWorldLoadingTask(new Sources.World.Map.Viewer.PlayersWorldStateInfo());
    }
    
    /// <summary>
    /// Runs inside the loading list. The static TutorialManager listener added here is removed in
    /// OnDisable.
    /// </summary>
    private void initButtons()
    {
        initSaleButton();
        playButton.signalOnLevelClick.AddListener(onLevelClick);
        
        TaskPopUp.showTaskIcon(this);

        refreshOrdersButton();
        refreshFarmFriendsButton();
        
        DailyBonusPopUp.initDailyBonusButton(this);

        TutorialManager.signalOnTaskFinished.AddListener(openTasksPopUp);

        piggyEventSticker.init();
    }

    private LoadingTask getInitButtonsTask()
    {
        // Finishes synchronously: the callback fires right after initButtons returns.
        return LoadingTaskSimple.create((callback) =>
                {
                    initButtons();
                    callback();
                }
            );
    }

    protected override LoadingTask getBeforeStartLoadingTask()
    {
        connectSignals();
        
        // Drawing the world is queued with 90 and button setup with 10, in that order.
        LoadingTaskList taskList = new LoadingTaskList();
        taskList.addTask(getDrawWorldTask(), 90);
        taskList.addTask(getInitButtonsTask(), 10);
        
        return taskList;
    }
    
    protected override void onStartFullyVisible()
    {

        showOnLaunch();

        SoundManager.playBackgroundMusic(Sound_Background);
        
    }
    
    private void OnDisable()
    {
        TutorialManager.signalOnTaskFinished.RemoveListener(openTasksPopUp);
    }

    /// <summary>
    /// Stops tweens already running on the panel so a fade-out and a fade-in never overlap. It then
    /// fades to 0 over 0.2; showPanel fades the same way to 1.
    /// </summary>
    private void hidePanel(UTweenable panel)
    {

        tween.stopAllActions(panel);
        tween.runAction(panel, UTweenAction.FadeToWidget(0.2f, 0), 0);

    }

    private void showPanel(UTweenable panel)
    {

        tween.stopAllActions(panel);
        tween.runAction(panel, UTweenAction.FadeToWidget(0.2f, 1), 0);
        // The task icon's attention state is refreshed each time a panel is shown.
        taskIcon.refreshTaskAttention();
    }

    public void onDialogStarted()
    {
        hidePanel(uiPanel1);
        hidePanel(uiPanel2);
        hidePanel(uiPanelBottom);
    }

    public void onDialogFinished()
    {
        if (isTaskActive)
            return;
        
        showPanel(uiPanel1);
        showPanel(uiPanel2);
        showPanel(uiPanelBottom);
    }

    /// <summary>
    /// Bound to worldRenderer.signalHideSceneUI, and it touches only the bottom panel.
    /// </summary>
    public void hideSceneLowerUI(bool isHidden)
    {

        if (isHidden)
        {
            hidePanel(uiPanelBottom);
        }
        else
        {
            if (!lowerUIPanelAlwaysHidden)
            {showPanel(uiPanelBottom);}
        }

    }

    /// <summary>
    /// In both log-out and log-in, the settings panel's social button is refreshed whether or not
    /// the result is a success.
    /// </summary>
    private void socialLogOut()
    {
        SocialLoginRoute.logOut(this, (bool success) =>
        {
            UnityEngine.Debug.Log("Log out result=" + success);
            this.rightPanel.settingsPanel.refreshSocialButton();
        });
    }

    private void socialLogIn()
    {
        SocialLoginRoute.logIn(this, (bool success) =>
        {
            UnityEngine.Debug.Log("Log in result=" + success);
            this.rightPanel.settingsPanel.refreshSocialButton();
        });
    }

    /// <summary>
    /// Creates the icon for the active sale, or hides and drops an existing icon when no sale is
    /// active.
    /// </summary>
    private void initSaleButton()
    {
        Sale sale = SaleManager.Instance.getActiveSale();
     
        if (sale != null)    
        {    
            instantiateSaleIcon(sale);
        }
        else
        {
            if (saleIcon != null)
            {
                saleIcon.hide();
                saleIcon = null;
            }
        }
    }
    
    /// <summary>
    /// The prefab comes from the sale's prefab id. A null prefab or a failed create logs an error
    /// and stops before any listener is added. onBeforeDestroy removes the saleFinished listener.
    /// </summary>
    void instantiateSaleIcon(Sale sale)
    {
        saleIconPlace.prefab = getSaleButtonPrefab(sale);

        if (saleIconPlace.prefab == null)
        {
            Debug.LogError("saleButtonPrefab is null");
            return;
        }

        saleIcon = saleIconPlace.create<SaleIcon>();

        if (saleIcon == null)
        {
            Debug.LogError("saleIcon is null");
            return;
        }
        
        saleIcon.passInfo(this, sale);

        SaleManager.Instance.saleFinished.AddListener(onSaleFinished);

    }

    private void onSaleFinished()
    {
        if(saleIcon!=null)
            saleIcon.hide();
    }

    /// <summary>
    /// A sale with no info yields null, which instantiateSaleIcon logs and stops on.
    /// </summary>
    GameObject getSaleButtonPrefab(Sale sale)
    {
        if (sale.info == null)
        {
            return null;
        }
            
        return GlobalIconStorage.Instance.saleButtons.getExtensionPrefabObject(sale.info.getSaleButtonPrefabId());
    }
    
    // Handle buttons
    
    void onLivesClick()
    {
        // The route's result is ignored.
        livesRoute.startShowLifePopUpRoute((success) =>
        {
            
        });

    }

    public void hideTutorialArrows()
    {
        if (playButton != null)
        {
            playButton.hideArrow();
        }
        
        if (taskIcon != null)
        {
            taskIcon.hideArrow();
        }
    }
    
    public void onTaskPopUpOpened()
    {
        // this != null uses Unity's overloaded check, which is false once the scene object has
        // been destroyed, so late pop-up callbacks do nothing.
        if (this != null)
        {
            hideTutorialArrows();
        }
        
    }
    
    /// <summary>
    /// A level of 0 means the pop-up closed without a level picked. Any other value opens that
    /// level's pop-up.
    /// </summary>
    public void onTaskPopUpClosed(int level)
    {

        if (level == 0)
        {

            if (this != null)
            {

                // The play-button arrow comes back only while playerNextLevel is 5 or lower.
                if (playButton != null && (LevelManager.Instance.playerNextLevel <= 5) )
                {
                    playButton.showArrow();
                }

                if (taskIcon != null)
                {
                
                    taskIcon.refreshTaskAttention();
                }
            }
            
        }
        else
        {
            onLevelClick(level);
        }
        
    }
    
    /// <summary>
    /// Returns true when the tutorial or the level pop-up has been started. It returns false when
    /// no life is available, in which case the lives route opens, or when the id has no level, in
    /// which case the in-progress pop-up opens. A null args is replaced, and level and mode are
    /// always overwritten.
    /// </summary>
    public bool openLevelPopUp(int level_id, LevelPopUp.Params args = null,
        PopUp.Callback<LevelPopUp> callback = null)
    {
        hideTutorialArrows();

        if (LifeManager.Instance.canStartLevel())
        {
            if (args == null)
            {
                args = new LevelPopUp.Params();
            }

            args.level = new MainLevelInfoExtra(LevelManager.Instance.getLevelById(level_id));
            args.mode = LevelPopUp.Mode.OpenLevel;
           
            if(args.level.levelInfo == null)
            {
                Debug.LogError("No level");
                InWorkPopUp.create(this, showPromoIfHas);
                return false;
            }

            // In tutorial mode the tutorial check is skipped. Otherwise showLevelTutorial is tried
            // first, and the pop-up opens only when it returns false.
            if (args.tutorialMode || !ChooseLevelTutorials.showLevelTutorial(this, level_id))
            {
                LevelPopUp.createPopUp(this, args, delegate(LevelPopUp popup)
                    {
                        // Play passes the boosters picked in the pop-up. The caller's callback
                        // runs after this listener is attached.
                        popup.signalPlayClick.AddListener(
                            () => { onPopUpPlayClick(args.level.levelInfo, popup.selectedBoosters); });

                        if (callback != null)
                        {
                            callback(popup);
                        }
                    }
                );
            }

            return true;
        }
        else
        {
            onLivesClick();
            return false;
        }
    }

    public void showGrowUpEvent()
    {
        playButton.showGrowUpEventIcon();
    }

    void onLevelClick(int level_id)
    {
        openLevelPopUp(level_id);
    }

    void onPopUpPlayClick(LevelInfo level, List<Booster> boosters)
    {
        // A life is spent through the route, and LevelScene opens only on success.
        livesRoute.startUseLifeRoute((success) =>
        {
            if (success)
            {
                LevelScene.openScene(new LevelScene.Params {level = new MainLevelInfoExtra(level),
                    startingBoosters = boosters});
            }
                
        });
            
    }

    void onCoinsClick()
    {
        openCoinsPopUp();
    }

    void onCrystalsClick()
    {
        // The purchase result is ignored, and the purchase is tagged with the ChooseLevelScene
        // referer, as in openCoinsPopUp.
        CallbackSuccess callback = (bool success) =>
        {
        };

        var
            args = new BuyCrystalsRoute.Params(RefererCategory.ChooseLevelScene);

        buyCrystalsRoute.startBuyCrystalsRoute(args, callback);
    }
    
    public void onStarsClick()
    {
        // When the stars pop-up finishes, the last level's pop-up opens.
        StarsPopUp.create(this, () =>
        {
            onLevelClick(LevelManager.Instance.getLastLevelId());
        });
    }
    
    public void onAnimalEventPopUpClick()
    {
        onLevelClick(LevelManager.Instance.getLastLevelId());
    }

    void onFarmFriendsClick()
    {
        var args = new FarmFriendsPopUp.Params();
        // The friends pop-up opens on the send-lives request type.
        args.defaultRequestType = RequestType.SendLives;
        FarmFriendsRoute.startRoute(args, () =>
        {
            
        });
    }
    
    void onPlayerAvatarClick()
    {
        PlayerProfilePopUp.createPopUp(this, (PlayerProfilePopUp scene) =>
                                              {
                                              }
        );
    }
    
    void onOrdersClick()
    {
        OrdersRoute.showOrdersRoute(() =>
        {
            
        });
    }
    
    void openCoinsPopUp(CallbackSuccess callback = null)
    {
        if (callback == null)
        {
            callback = (bool success) => { };
        }
            
        var
            args = new BuyCoinsRoute.Params(RefererCategory.ChooseLevelScene);
        
        buyCoinsRoute.startBuyCoinsRoute(args, callback);
    }


    #region StartRoute
    
    /// <summary>
    /// A customRoute takes over completely: no start routes or launch pop-ups run.
    /// </summary>
    void showOnLaunch()
    {
        if (_params.customRoute != null)
        {
            _params.customRoute(this);
            return;
        }
        
        showStartRoutes(() => { showLaunchPopUps(); });
    }
  

    /// <summary>
    /// MiniRouteRunner works through these in list order, so pending payments and free lives are
    /// handled before the rate, like, tutorial, promo, sale and event routes.
    /// </summary>
    static readonly List<MiniRoute> Launch_Routes_Order =
        new List<MiniRoute>
        {
            ProcessPendingPaymentsRoute.miniRoute,
            FreeULivesRoute.miniRoute,
            
            RateMiniRoute.miniRoute,
            LikeMiniRoute.miniRoute,

            InviteFriends.miniRouteInvite,
            
            ChooseLevelTutorials.miniRoute,
            
            PushMiniRoute.miniRoute,
            CrossPromoRoute.miniRoute,
            
            SalesRoute.miniRoute,
            PiggyEventRoute.miniRoute,
            PiggyEventFinishRoute.miniRoute,
            
            GrowUpEventRoute.miniRoute,
            
            BonusEventStartRoute.miniRoute,
            
            СustomCrossPromoRoute.miniRoute
            
        };

    /// <summary>
    /// Static, so it outlives this scene instance. It stays false until the first full start
    /// sequence ends, which makes freshStart true only for that first run.
    /// </summary>
    static bool _route_done = false;

    /// <summary>
    /// Run after the launch mini-routes, and again before each tasks pop-up.
    /// </summary>
    static readonly List<Route> InGameRoutes =
        new List<Route>
        {
            FarmLevelUpRoute.route,
            
            TasksNewDayRoute.route
        };

    /// <summary>
    /// Order: launch mini-routes, then in-game routes, then _route_done is set, then the callback.
    /// A run that stops early leaves the next run marked fresh.
    /// </summary>
    void showStartRoutes(CallbackVoid callback)
    {
        MiniRouteParams miniRouteParams = new MiniRouteParams();
        miniRouteParams.freshStart = !_route_done;
        miniRouteParams.hasJustWonLevel = _params.hasJustWonLevel;
        
        MiniRouteRunner.startMiniRoute(
            this,
            miniRouteParams, 
            Launch_Routes_Order,  () =>
            {
                showInGameRoutes(() =>
                {                   
                    _route_done = true;
                    callback.Invoke();
                });
            });
    }
    
    public void showInGameRoutes(CallbackVoid callback)
    {
        MiniRouteRunner.startRoutes(
        this,
        InGameRoutes, 
            () =>
            {
                callback.Invoke();
            });
    }
    
    #endregion

    
    void Update()
    {
        // The back key arrives as Escape and sends the app to the background instead of closing
        // the scene.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            IsPackageInstalled.moveGameToBackground();
        }
    }

    /// <summary>
    /// Removes the sale listener and tears down the world renderer before the scene is destroyed.
    /// </summary>
    protected override void onBeforeDestroy()
    {
        SaleManager.Instance.saleFinished.RemoveListener(onSaleFinished);
        worldRenderer.destroyCompletely();
    }

    public static LoadingTask getLoadingTask(Params args,
        GameScene.Callback<ChooseLevelScene> sceneCallback = null)
    {
        // init runs before sceneCallback, so the callback already sees the scene's _params.
        return GameScene.getOpenSceneLoadingTask<ChooseLevelScene>("ChooseLevelScene",
            (ChooseLevelScene scene) =>
            {
                scene.init(args);

                if (sceneCallback != null)
                {
                    sceneCallback(scene);
                }
            });
    }
    
}
