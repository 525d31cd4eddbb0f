/*
 * Runs one match-3 level as a scene. The static openers load the level's resources, create the
 * scene and call init, which builds the game core, wires its signals and starts it. When the scene
 * is fully visible an aim pop-up is shown, or skipped; closing it starts the runner, and the first
 * finished board animation turns on tutorials and touch input. A win leads through the win pop-up,
 * an optional piggy bank animation and the bonus score to the next scene. A loss opens a pop-up
 * selling extra moves at a rising price tier. The exitStarted and hide_started flags let only the
 * first exit path leave the scene.
 */
using Sources.Economics.Boosters;
using Sources.Economics.Boosters.Routes;
using Sources.Economics.Boosters.UI;
using Sources.Economics.Coins;
using Sources.Economics.Lives;
using Sources.Economics.PiggyEvent;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using Sources.Platform.Analytics;
using Sources.PopUps.LoseLevelPopUp;
using System.Collections.Generic;
using UnityEngine;

public class LevelScene : GameScene
{ 
    /// <summary>
    /// Arguments handed from the static openers to init. level is read throughout the scene.
    /// customInput, when set, replaces user_input as the core's input. noTaskPopUp skips the
    /// opening aim pop-up. startingBoosters goes to the core, and when it holds Start_Moves5 the
    /// score panel shows its extra-moves label.
    /// </summary>
    public class Params
    {
        public ILevelInfoExtra level;
        public UserInput customInput;
        public bool noTaskPopUp;
        public List<Booster> startingBoosters = new List<Booster>();
    }
    
    public UI2DSprite spriteBackground;

    public BasicAnimation _animation;
    public MouseInput user_input;
    public SettingsPanel settings_panel;
    public ScorePanel panel;

    public UIPanel scoreZone;
    public UIPanel settingsZone;
    public AudioClip Sound_LevelLose;
    public AudioClip Sound_LevelStart;
    public AudioClip Sound_LevelWin;
    public AudioClip Sound_BackgroundLevel;

    [Header("Tutorial")]
    public GameObject tutorialBoosterUsage;
    public Transform boosterTutorialPosition;
    public GameObject levelTutorialTableMove;
    public GameObject levelTutorialCircle;
    public GameObject prefabBuilderTutorial;
    public UIPanel skipPanel;
    public GGButton tapToSkipButton;
    /// <summary>
    /// Set by addBonusScore so that a skip tap arriving after the bonus was already added does not
    /// add it a second time.
    /// </summary>
    private bool isBonusScoreAdded = false;

    [Header("Piggy Event")]
    public UIPanel piggyBankPanel;
    public GameObject piggyBankIcon;
    public GameObject piggyCoinsHolder;
    public UTweenable piggyBankNode;

    private Params _params;
    public ShuffleMatch3Core manager;
    /// <summary>
    /// Counts the lose pop-ups shown in this scene, since onLose increments it each time; it picks
    /// the discount and the price tier of the extra-moves product.
    /// </summary>
    int additional_moves_id = 0;
    /// <summary>
    /// Set once openEndLevel runs; after that, further end-level calls and extra-moves purchases
    /// return early.
    /// </summary>
    bool hide_started = false;
    /// <summary>
    /// Fetched once in init; it is handed to the lose pop-up only on the first loss.
    /// </summary>
    Discount discount_additional_moves;

    LoseLevelPopUp lose_level_pop_up;
    TableTutorial_BoosterUsage booster_tutorial;

    /// <summary>
    /// Shared by the win, quit and lose exits so that only the first of them opens the next scene
    /// and logs.
    /// </summary>
    private bool exitStarted = false;

    /// <summary>
    /// Raised from onBoosterUsed for boosters that are not starting boosters, before the core
    /// applies the booster.
    /// </summary>
    [System.NonSerialized]
    public SignalBooster signalBoosterUsed = new SignalBooster();
    [System.NonSerialized]
    public bool no_booster_tutorial = false;

    /// <summary>
    /// _params must be set first because every later step reads it. initTable must run before
    /// initScorePanel, which reads manager.game_status from the core that initTable creates.
    /// startGame comes after all listeners are attached.
    /// </summary>
    private void init(Params args)
    {
        _params = args;

        discount_additional_moves = DiscountManager.getAdditionalMovesDiscountForLevel();
        initBackground();
        initSettingsPanel();
        initTable();
        initScorePanel();

        manager.startGame();

        PiggyEventManager.Instance.onLevelStart();

        AnalyticsManager.Instance.logOpenLevel(_params.level);
    }

    private void initSettingsPanel()
    {
        settings_panel.signalLeaveLevelClick.AddListener(pressedQuitButton);
    }
    
    private void initScorePanel()
    {
        panel.init(manager.game_status, _params.level);
        // blockUI runs when a board animation starts and pauses any booster pulse;
        // startOrStopPulseBooster resumes it when the animation finishes.
        _animation.signalAnimationStarted.AddListener(blockUI);
        _animation.signalAnimationFinished.AddListener(unblockUI);
        _animation.signalAnimationFinished.AddListener(startOrStopPulseBooster);
        _animation.signalAnimationFinished.AddListener(panel.signalOnMoveEnd);
        BoosterManager.Instance.signalBoosterUsed.AddListener(boosterWasUsed);
        BoosterManager.Instance.signalBoosterSelected.AddListener(stopOrPausePulseBooster);
        _animation.signalAnimationStarted.AddListener(hideBoosterTutorial);
        _animation.signalAnimationFinished.AddListener(panel.aims.synchonizeAimScores);

        if (_params.startingBoosters.Contains(Booster.Start_Moves5))
        {
            panel.addAdditionalMovesLabel();
        }
    }

    bool initialAnimationFinished = false;

    /// <summary>
    /// Hint state for pulsing a booster button. The step counters stay null until a booster has
    /// been used, and C# lifted arithmetic keeps null + 1 as null, so incrementSteps leaves them
    /// null until then.
    /// </summary>
    private Booster? pulsingBooster = null;
    private AnimationPulseBigSmall pulsingBoosterScript = null;
    private Booster? lastUsedBooster = null;
    private int? previousStepsAfterLastBoosterUsage = null;
    private int? stepsAfterLastBoosterUsage = null;
    private int? stepsWithBoosterOn = null;

    /// <summary>
    /// Resets the counter to -1 so that it reaches 1 on the second animation-finished event after
    /// the use, which is when checkBoosterOnConditions pulses this booster. The old count moves to
    /// the previous counter.
    /// </summary>
    private void boosterWasUsed(Booster booster)
    {
        lastUsedBooster = booster;
        previousStepsAfterLastBoosterUsage = stepsAfterLastBoosterUsage;
        stepsAfterLastBoosterUsage = -1;
    }

    /// <summary>
    /// Selecting a booster other than the pulsing one removes the pulse. Selecting the pulsing one
    /// only pauses it, and the next animation finish resumes it.
    /// </summary>
    private void stopOrPausePulseBooster(Booster selectedBooster)
    {
        if (selectedBooster != pulsingBooster)
        {
            stopBoosterPulsing();
        }
        else
        {
            pauseBoosterPulsing();
        }
    }

    /// <summary>
    /// Counters are advanced before the checks so that both checks see this move. Having a pulse
    /// component decides whether to look for a reason to start pulsing or to stop.
    /// </summary>
    private void startOrStopPulseBooster()
    {
        incrementSteps();

        resumeBoosterPulsing();

        if (pulsingBoosterScript == null)
        {
            checkBoosterOnConditions();
        }
        else
        {
            checkBoosterOffConditions();
        }
    }

    private void incrementSteps()
    {
        stepsAfterLastBoosterUsage = stepsAfterLastBoosterUsage + 1;
        previousStepsAfterLastBoosterUsage = previousStepsAfterLastBoosterUsage + 1;
        stepsWithBoosterOn = stepsWithBoosterOn + 1;
    }

    /// <summary>
    /// Two triggers exist. With exactly 2 moves left, once the player's next level is at least 31,
    /// a random owned booster pulses. Otherwise the last used booster pulses when either counter
    /// has reached 1. lastUsedBooster is set whenever a counter is non-null, because both counters
    /// get values only in boosterWasUsed.
    /// </summary>
    private void checkBoosterOnConditions()
    {
        BoosterButton boosterButton = null;
        if (shouldPulseDuringGame())
        {
            BoosterPanel.Pair boosterPair = getRandomAvailableBoosterFromBoostersPanel();
            if(boosterPair != null)
            {
                pulsingBooster = boosterPair.id;
                boosterButton = boosterPair.button;
            }
        }
        else if (previousStepsAfterLastBoosterUsage == 1 || stepsAfterLastBoosterUsage == 1)
        {
            pulsingBooster = lastUsedBooster;
            boosterButton = panel.boosterPanel.getBoosterButton(pulsingBooster.Value);
        }

        if (boosterButton != null)
        {
            // The added component is the pulsing state itself; a non-null pulsingBoosterScript is
            // what startOrStopPulseBooster tests.
            pulsingBoosterScript = boosterButton.gameObject.AddComponent<AnimationPulseBigSmall>();
            stepsWithBoosterOn = 0;
        }
    }

    private void checkBoosterOffConditions()
    {
        // Comparisons with a null int? are false. If no booster was ever used, the counter is null
        // and the pulse stops after one more move. Right after a use, the counter is -1 or 0 and
        // the pulse is kept.
        if (stepsWithBoosterOn >= 1 && 
            (stepsAfterLastBoosterUsage >= 1 || stepsAfterLastBoosterUsage == null))
        {
            stopBoosterPulsing();
        }
    }

    private bool shouldPulseDuringGame()
    {
        bool isTriggerLevel = LevelManager.Instance.playerNextLevel >= 31;
        bool allowedMoves = manager.game_status.moves == 2;
        bool shouldPulse = isTriggerLevel && allowedMoves;

        return shouldPulse;
    }

    /// <summary>
    /// Logs an error and returns null when the panel lists no boosters. It also returns null when
    /// the player owns none of them, otherwise a random owned one.
    /// </summary>
    private BoosterPanel.Pair getRandomAvailableBoosterFromBoostersPanel()
    {
        List<BoosterPanel.Pair> boosters = panel.boosterPanel.getBoosters();
        if (boosters == null || boosters.Count == 0)
        {
            Debug.LogError("Wrong boosters.");
            return null;
        }

        // Keeps only boosters the player has a positive quantity of, so an empty booster is never
        // pulsed.
        boosters.RemoveAll(pair => BoosterManager.Instance.getBoosterQuantity(pair.id) <= 0);
        if (boosters.Count == 0)
        {
            return null;
        }

        URandom.shuffleArray(boosters);

        return boosters[0];
    }

    private void stopBoosterPulsing()
    {
        if (pulsingBoosterScript == null)
        {
            return;
        }

        pulsingBoosterScript.stopPulsing();
        // Destroying the component and clearing the reference lets the next animation finish
        // consider a new pulse.
        Destroy(pulsingBoosterScript);
        pulsingBoosterScript = null;
    }

    /// <summary>
    /// Keeps the component so resumeBoosterPulsing can restart it, unlike stopBoosterPulsing.
    /// </summary>
    private void pauseBoosterPulsing()
    {
        if (pulsingBoosterScript != null)
        {
            pulsingBoosterScript.stopPulsing();
        }
    }

    public void resumeBoosterPulsing()
    {
        if (pulsingBoosterScript != null)
        {
            pulsingBoosterScript.resumePulsing();
        }
    }

    private void showSkipPanel()
    {
        skipPanel.gameObject.SetActive(true);
        // Puts the skip panel above the panels already shown.
        skipPanel.depth = GameScene.NextDepth;
        tapToSkipButton.signalOnClick.AddListener(onSkipClick);
    }

    /// <summary>
    /// Jumps the win sequence to its end. The bonus is added if the piggy bank callback has not
    /// done it yet. The score is set to the core's calculated value. Moves are zeroed by
    /// subtracting the current count; 3 moves left gives subtractMoves(3). After the fade-out,
    /// signalBonusScoreAdded leads to onWinBonusScoreAdded.
    /// </summary>
    private void onSkipClick()
    {
        Debug.Log("[LevelSkip] Tap Here to skip click");
        if (isBonusScoreAdded == false)
            addBonusScore();

        //Set calculated score to display it in aim panel.
        int calculatedScore = manager.calculateDetonation.calculatedScore;
        manager.game_status.setScoreToCalculatedScore(calculatedScore);

        //Set moves to zero to close aim panel.
        int movesToSubtract = manager.game_status.moves;
        manager.game_status.subtractMoves(movesToSubtract);

        _animation.fadeInAndDestroyBasicAnimation(() =>
        {
            manager.signalBonusScoreAdded.Invoke();
        });
        skipPanel.gameObject.SetActive(false);
        // Stops the tweens on the piggy bank node, which include the sequence whose last step
        // calls addBonusScore, and hides that panel.
        _animation.tween.stopAllActions(piggyBankNode);
        piggyBankPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on the first animation finish after the runner starts, then removes itself, so
    /// tutorials and touch tracking start only once.
    /// </summary>
    private void onInitialAnimationFinished()
    {
        if (!initialAnimationFinished)
        {
            initialAnimationFinished = true;
            _animation.signalAnimationFinished.RemoveListener(onInitialAnimationFinished);
            initTutorials();
            user_input.startTrackingTouch();
        }
    }

    void onAimGone()
    {
        // Registered before the runner starts so that the first finished board animation reaches
        // onInitialAnimationFinished.
        _animation.signalAnimationFinished.AddListener(onInitialAnimationFinished);
        manager.gameRunner.startGame();
        // Tutorial levels skip the direction hint animation.
        if (isTutorialLevel() == false)
            _animation.showDirectionAnimation();
    }

    void OnEnable()
    {
        BoosterManager.Instance.signalBoosterSelected.AddListener(onBoosterUsed);
        BoosterManager.Instance.signalInitiateBoosterBuyPopUp.AddListener(onOpenBuyBoosterPopUp);
    }

    /// <summary>
    /// Also detaches the booster listeners added in initScorePanel, then destroys the core and the
    /// touch input.
    /// </summary>
    void OnDisable()
    {
        BoosterManager.Instance.signalBoosterSelected.RemoveListener(onBoosterUsed);
        BoosterManager.Instance.signalInitiateBoosterBuyPopUp.RemoveListener(onOpenBuyBoosterPopUp);
        BoosterManager.Instance.signalBoosterUsed.RemoveListener(boosterWasUsed);
        BoosterManager.Instance.signalBoosterSelected.RemoveListener(stopOrPausePulseBooster);
        manager.destroy();
        user_input.destroy();
    }

    /// <summary>
    /// Creates a new core for this level and its starting boosters, sizes the board animation to
    /// the table widget, and connects the core's outcome signals to this scene.
    /// </summary>
    void initTable()
    {
        manager = ShuffleMatch3Core.createGame(_params.level.levelInfo, _params.startingBoosters);
        _animation.algorithm = manager.algorithm;
        _animation.debug_info_levelId = _params.level.getDisplayedLevelId();
        UIWidget widget = _animation.tableWrap;
        Size size = new Size(widget.width, widget.height);
        _animation.setContentSize(size);

        //LevelRunner should be fresh because it has a state.
        manager.gameRunner.setAnimation(_animation);

        if (_params.customInput != null)
        {
            manager.algorithm.setUserInput(_params.customInput);
        }
        else
        {
            manager.algorithm.setUserInput(user_input);
        }

        manager.signalWin.AddListener(onWin);
        manager.signalLose.AddListener(onLoseVoid);
        manager.signalSwipe.AddListener(onSwipe);
        manager.signalLoseNoMoves.AddListener(onLoseNoMoves);
        manager.signalBonusScoreAdded.AddListener(onWinBonusScoreAdded);
        manager.boosters.signalOnBoosterApplied.AddListener(onBoosterApplied);
    }

    /// <summary>
    /// Shows an aim pop-up for the level in the given mode and calls onClose when that pop-up
    /// closes.
    /// </summary>
    void showAimLevelPopUp(AimLevelPopUp.Mode type, CallbackVoid onClose)
    {
        AimLevelPopUp.createPopUp(this, new AimLevelPopUp.Params(_params.level, type), (AimLevelPopUp popup) =>
        {
            popup.signalOnClose.AddListener(() =>
            {
                onClose();
            });
        });
    }

    /// <summary>
    /// Does nothing once the scene is inactive. Closing the win pop-up leads to onWinLevelGone.
    /// </summary>
    void onWin()
    {
        if (isActive)
        {
            blockUI();

            showAimLevelPopUp(AimLevelPopUp.Mode.WinLevel, onWinLevelGone);
            SoundManager.playEffect(Sound_LevelWin);

            logAimFinishStatistics();
        }
    }

    /// <summary>
    /// Piggy coins are animated only for main levels that earned more than zero. Either way the
    /// bonus score is added, after the animation or at once. The skip panel is shown right away, so
    /// a tap can cut the animation short.
    /// </summary>
    void onWinLevelGone()
    {
        int piggyCoinsEarned = PiggyEventManager.Instance.getGeneratedPiggyCoinsForLevel();
        if (piggyCoinsEarned > 0 && _params.level.isMainLevel() == true)
        {
            showPiggyBankAnimation(piggyCoinsEarned, addBonusScore);
        }
        else
        {
            addBonusScore();
        }
        showSkipPanel();
    }

    /// <summary>
    /// Places the bank at y = half the screen height plus the icon height. It eases to 0, shows the
    /// coin counter, pulses, eases to the mirrored negative y, hides and calls back. With a 1000
    /// screen and a 200 icon, it moves from 700 to 0 to -700.
    /// </summary>
    private void showPiggyBankAnimation(int piggyCoins, CallbackVoid callback)
    {
        float screenHeight = SafeAreaScreen.height;
        
        UI2DSprite piggyBankSprite = piggyBankIcon.gameObject.GetComponent<UI2DSprite>();
        float heightDownPksScreen = screenHeight / 2 + piggyBankSprite.height;

        float YPostionOnAim = heightDownPksScreen;
        float YPostionOffScreen = -heightDownPksScreen;

        CandyLabel labelPiggyCoins = piggyCoinsHolder.GetComponentInChildren<CandyLabel>();
        UTweenable piggyCoinsHolderNode = piggyCoinsHolder.GetComponent<UTweenable>();

        labelPiggyCoins.text = NumbersFormat.formatLongNumber(piggyCoins);
        piggyBankNode.setPosition(new Vector2(piggyBankNode.getPosition().x, YPostionOnAim));

        piggyCoinsHolder.gameObject.SetActive(false);
        piggyBankPanel.gameObject.SetActive(true);
        piggyBankPanel.depth = GameScene.TopDepth;

        var piggyBankPosition = piggyBankNode.getPosition();

        UTweenAction onScreenAnimation = UTweenAction.Ease(Easing.EaseOut, UTweenAction.MoveTo(0.5F, new Vector2(piggyBankPosition.x, 0)));
        
        // Starts the counter transparent and at half scale, then fades it in over 0.4 s while it
        // scales to 1.2 and back to 1.0.
        UTweenAction showCoinCounter = UTweenAction.CallFunc(() =>
        {
            UI2DSprite piggyCoinsSprite = piggyCoinsHolder.gameObject.GetComponent<UI2DSprite>();
            piggyCoinsSprite.alpha = 0F;
            piggyCoinsHolderNode.setScale(new Vector2(0.5F, 0.5F));

            piggyCoinsHolder.gameObject.SetActive(true);
            _animation.tween.runAction(piggyCoinsHolderNode, UTweenAction.FadeToWidget(0.4F, 1.0f));
            _animation.tween.runAction(piggyCoinsHolderNode,
                UTweenAction.Ease(Easing.EaseOut, UTweenAction.ScaleTo(0.3F, 1.2f))
                .then(UTweenAction.Ease(Easing.EaseIn, UTweenAction.ScaleTo(0.3F, 1.0f))));
        });

        // Scales the bank node itself up and back before it leaves the screen.
        UTweenAction showingCoins = UTweenAction.Ease(Easing.EaseOut, UTweenAction.ScaleTo(0.6F, 1.2f))
                  .then(UTweenAction.Ease(Easing.EaseIn, UTweenAction.ScaleTo(0.8f, 1.0f)));

        UTweenAction offScreenAnimation = UTweenAction.Ease(Easing.EaseIn, UTweenAction.MoveTo(0.5F, new Vector2(piggyBankPosition.x, YPostionOffScreen)));

        // The callback runs only when this last step of the sequence is reached.
        UTweenAction hideBankAfterAnimation = UTweenAction.CallFunc(() =>
        {
            piggyBankPanel.gameObject.SetActive(false);
            callback();
        });

        _animation.tween.runAction(piggyBankNode,
            onScreenAnimation.then(showCoinCounter).then(showingCoins).then(offScreenAnimation).then(hideBankAfterAnimation));
    }

    /// <summary>
    /// Blocks the UI and, when a core exists, stops touch tracking before the quit pop-up. Closing
    /// that pop-up goes to openQuitEndLevel.
    /// </summary>
    void pressedQuitButton()
    {
        settings_panel.hideSettingsPanel();
        blockUI();
        SoundManager.playEffect(Sound_LevelLose);
        if (manager != null)
        {
            user_input.stopTrackingTouch();

        }
        showAimLevelPopUp(AimLevelPopUp.Mode.Quit, openQuitEndLevel);
    }

    /// <summary>
    /// Called when each board animation starts, so the booster usage tutorial goes away as soon as
    /// the board moves.
    /// </summary>
    public void hideBoosterTutorial()
    {
        if (booster_tutorial != null)
        {
            booster_tutorial.hide();
            booster_tutorial = null;
        }
    }

    /// <summary>
    /// Starting boosters never show the usage tutorial.
    /// </summary>
    void showBoosterTutorial(Booster booster_id)
    {
        if (no_booster_tutorial)
            return;

        if (BoosterManager.Instance.isStartingBooster(booster_id))
            return;

        booster_tutorial = TableTutorial_BoosterUsage.showUsageTutorial(this, booster_id);
    }

    /// <summary>
    /// True only for a main level whose displayed id has an entry in Tutorials and equals the
    /// player's next level.
    /// </summary>
    bool isTutorialLevel()
    {
        if (_params.level.isMainLevel() == false)
        {
            return false;
        }

        int displayedLevelId = _params.level.getDisplayedLevelId();
        if (Tutorials.ContainsKey(displayedLevelId) == true)
        {
            if (LevelManager.Instance.playerNextLevel != displayedLevelId)
            {
                return false;
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Tutorial runners keyed by displayed level id. The dictionary is static, so each runner is
    /// built once and shared by all scenes.
    /// </summary>
    static readonly Dictionary<int, LevelTutorialRunner> Tutorials = new Dictionary<int, LevelTutorialRunner>
    {
        { 1, LevelTutorial_HowToPlay.Tutorial() },
        { 2, LevelTutorial_FruitLine.Tutorial() },
        { 3, LevelTutorial_TaskJelly.Tutorial() },
        { 4, LevelTutorial_FruitBomb.Tutorial() },
        { 5, LevelTutorial_x4.Tutorial() },
        { 6, LevelTutorial_TaskRollOut.Tutorial() },
        { 7, LevelTutorial_FruitSuper.Tutorial() },
        { 8, LevelTutorial_Grate.Tutorial() },
        { 9, LevelTutorial_BoosterBomb.Tutorial() },
        { 11, LevelTutorial_TasksShell.Tutorial() },
        { 13, LevelTutorial_BoosterStripes.Tutorial() },
        { 14, LevelTutorial_Beton.Tutorial() },
        { 19, LevelTutorial_TaskFindUnder.Tutorial() },
        { 24, LevelTutorial_TaskBeeHoney.Tutorial() },
        { 28, LevelTutorial_Boss.Tutorial() },
        { 31, LevelTutorial_FruitCreator.Tutorial() },
        { 36, LevelTutorial_Spiral.Tutorial() },
        { 83, LevelTutorial_MoveDown.Tutorial() },
        { 155, LevelTutorial_BlackShell.Tutorial() },
    };

    /// <summary>
    /// Even on a tutorial level, the runner's isTimeForTutorial decides whether it starts.
    /// </summary>
    void initTutorials()
    {
        int displayedLevelId = _params.level.getDisplayedLevelId();


        if (isTutorialLevel() == true)
        {
            LevelTutorialRunner tutorial = Tutorials[displayedLevelId];
            if (tutorial.isTimeForTutorial(this))
            {
                tutorial.startTutorial(this);
            }
        }
    }

    public void blockUI()
    {
        settings_panel.blockPanel();
        panel.disableBoosters();
        pauseBoosterPulsing();
    }

    /// <summary>
    /// Unlike blockUI this does not touch the pulse; startOrStopPulseBooster resumes it.
    /// </summary>
    public void unblockUI()
    {
        settings_panel.unBlockPanel();
        panel.enableBoosters();
    }

    void onLoseVoid()
    {
        onLose(false);
    }

    /// <summary>
    /// Called after onLose has incremented the counter, so the counter is at least 1. A count of 1
    /// with a discount gives the discount product, and 1 without one gives AdditionalMoves. A count
    /// of 2 gives AdditionalMoves2, 3 gives AdditionalMoves3, and 4 or more gives AdditionalMoves4.
    /// </summary>
    InnerProduct getBuyMovesProduct()
    {
        if (discount_additional_moves != null && additional_moves_id == 1)
        {
            return discount_additional_moves.product;
        }

        InnerProduct product = ProductId_Inner.AdditionalMoves;
        if (additional_moves_id == 2)
        {
            product = ProductId_Inner.AdditionalMoves2;
        }
        else if (additional_moves_id == 3)
        {
            product = ProductId_Inner.AdditionalMoves3;
        }
        else if (additional_moves_id >= 4)
        {
            product = ProductId_Inner.AdditionalMoves4;
        }
        return product;
    }

    /// <summary>
    /// Each call raises the price tier for the next purchase. noAdditionalMoves is true when
    /// reached through onLoseNoMoves.
    /// </summary>
    void onLose(bool noAdditionalMoves = false)
    {
        if (isActive)
        {
            blockUI();
            SoundManager.playEffect(Sound_LevelLose);
            var lose_parameters = new LoseLevelPopUp.Params();

            additional_moves_id++;
            if (additional_moves_id == 1)
            {
                lose_parameters.discount = discount_additional_moves;
            }

            lose_parameters.moves_product = getBuyMovesProduct();
            lose_parameters.level = _params.level;
            lose_parameters.game_status = manager.game_status;
            lose_parameters.noAdditionalMoves = noAdditionalMoves;

            lose_parameters.fruitsOffer = DiscountManager.getFruitsOffer(additional_moves_id);

            if (_params.level.isMainLevel())
            {
                AnalyticsManager.Instance.logNoMoreMoves(_params.level.getDisplayedLevelId(), additional_moves_id);
            }

            // The pop-up is kept so that purchase results can hide or restart it. Closing it ends
            // the level as a loss.
            LoseLevelPopUp.createPopUp(this, lose_parameters, (LoseLevelPopUp popup) =>
            {
                lose_level_pop_up = popup;

                popup.signalOnClose.AddListener(onCloseExtraMovesWindow);
                popup.signalOnUseMoves.AddListener(onExtraMovesClick);
                popup.signalOnUseFreeTutorialMoves.AddListener(onExtraMovesFreeClick);
            });
        }
    }

    /// <summary>
    /// Hides the pop-up and adds 5 moves to the running game. It also applies and reports the
    /// fruits offer attached to the pop-up's parameters, when present.
    /// </summary>
    void applyPlus5Moves(LoseLevelPopUp.Params offerArgs)
    {
        lose_level_pop_up.hide();
        unblockUI();
        manager.gameRunner.addAdditionalMoves(5);
        PaymentsManager.Instance.savePlayerBoughtPlus5Moves();
        if (offerArgs.fruitsOffer != null)
        {
            manager.boosters.applyFruitsOffer(offerArgs.fruitsOffer);
            if (offerArgs.fruitsOffer.hookOnOfferUsed != null)
            {
                offerArgs.fruitsOffer.hookOnOfferUsed();
            }
        }
    }

    /// <summary>
    /// The free path grants the moves without any purchase route.
    /// </summary>
    void onExtraMovesFreeClick(LoseLevelPopUp.Params offerArgs)
    {
        applyPlus5Moves(offerArgs);
    }

    /// <summary>
    /// Ignored once the scene has started leaving. A successful purchase grants the moves; a
    /// failure restarts the pop-up so the player can choose again.
    /// </summary>
    void onExtraMovesClick(LoseLevelPopUp.Params offerArgs)
    {
        var product = offerArgs.moves_product;
        var buyParams = new BuyInnerProductRoute.Params(RefererCategory.AdditionalMovesPopUp, "before-video");
        buyParams.immediateTransaction = true;
        if (hide_started)
        {
            return;
        }
        buyInnerProductRoute.startBuyInnerProductRoute(product, buyParams, (bool success) =>
        {
            if (success)
            {
                applyPlus5Moves(offerArgs);
            }
            else
            {
                lose_level_pop_up.restart();
            }

        });
    }

    void onSwipe()
    {
        settings_panel.hideSettingsPanel();
    }

    void onLoseNoMoves()
    {
        if (isActive)
        {
            onLose(true);
        }
    }

    /// <summary>
    /// Guarded by hide_started, so only the first call queues the end-level scene load.
    /// </summary>
    public void openEndLevel(LevelEndType mode, int score = 0)
    {
        if (hide_started)
        {
            return;
        }
        hide_started = true;

        LoadingTask task = EndLevelScene.getLoadingTask(
            new EndLevelScene.Params()
            {
                endType = mode,
                score = score,
                level = _params.level
            });

        LoadingTaskExecutor.execute(task);
    }

    /// <summary>
    /// Reached through the core's bonus-score signal, on both the normal and the skipped win. For
    /// main levels it saves the score with the piggy coins and returns a life. TutorialManager may
    /// redirect instead of opening the next scene.
    /// </summary>
    void onWinBonusScoreAdded()
    {
        if (isActive)
        {
            if (exitStarted)
            {
                return;
            }
            exitStarted = true;

            logLevelWinStatistics();

            int score = manager.game_status.score;
            if (_params.level.isMainLevel())
            {
                int piggyCoinsEarned = PiggyEventManager.Instance.getGeneratedPiggyCoinsForLevel();
                LevelManager.Instance.setLevelScore(_params.level.getDisplayedLevelId(), score, piggyCoinsEarned);
                LifeManager.Instance.returnLife();

                // Tutorial shop move
                if (TutorialManager.redirectOnLevelWin(_params.level.getDisplayedLevelId()) == false)
                {
                    _params.level.openNextSceneOnWin(this, score);
                }
            }
            else
            {
                _params.level.openNextSceneOnWin(this, score);
            }
        }
    }

    protected override LoadingTask getBeforeStartLoadingTask()
    {
        // Stacks the scene's panels above its own depth: fruit panel, score zone, score panel,
        // then settings zone.
        _animation.fruitPanel.depth = myDepth + 1;
        scoreZone.depth = myDepth + 2;
        _animation.scorePanel.depth = myDepth + 3;
        settingsZone.depth = myDepth + 4;

        // No extra loading step is needed before start.
        return null;
    }

    /// <summary>
    /// Background music resumes after 70% of the start sound's length, so a 2 s clip gives 1.4 s.
    /// Without the aim pop-up, music starts at once and the game begins directly.
    /// </summary>
    protected override void onStartFullyVisible()
    {
        if (_params.noTaskPopUp == false)
        {
            showAimLevelPopUp(AimLevelPopUp.Mode.OpenLevel, onAimGone);
            SoundManager.playEffect(Sound_LevelStart);
            SoundManager.pauseBackgroundMusic();
            EachSecond.waitSecondsInObject(this, Sound_LevelStart.length * 0.7f, () =>
            {
                SoundManager.playBackgroundMusic(Sound_BackgroundLevel);
            });
        }
        else
        {
            SoundManager.playBackgroundMusic(Sound_BackgroundLevel);
            onAimGone();
        }
    }

    /// <summary>
    /// Subscribed to the booster selection signal. It notifies listeners, shows the usage tutorial
    /// and then has the core use the booster.
    /// </summary>
    void onBoosterUsed(Booster booster_id)
    {
        //Don't use starting booster . 
        // It is automatically used on LevelManager and checking starting boosters there
        if (BoosterManager.Instance.isStartingBooster(booster_id))
            return;


        signalBoosterUsed.Invoke(booster_id);
        showBoosterTutorial(booster_id);
        manager.boosters.useBooster(booster_id);
    }

    void onBoosterApplied(Booster boosterId)
    {
        if (boosterId == Booster.Bomb)
        {
            SoundManager.playEffect(_animation.soundBoosterBomb);
        }
        else if (boosterId == Booster.Stripes)
        {
            SoundManager.playEffect(_animation.soundBoosterStripe);
        }
    }

    void onOpenBuyBoosterPopUp(Booster booster_id)
    {
        var buyParams = new BuyBoosterRoute.Params(RefererCategory.LevelScene, string.Empty);
        // The purchase result is ignored here.
        buyBoosterRoute.startBuyBoosterRoute(booster_id, buyParams, (s) => { });
    }

    /// <summary>
    /// Starts the level's win animation and has the runner add the bonus score; the flag keeps
    /// onSkipClick from adding it again.
    /// </summary>
    void addBonusScore()
    {
        _params.level.getWinLevelAnimation().startLevelWinAnimation(this);
        manager.gameRunner.addBonusScore();
        isBonusScoreAdded = true;
    }

    /// <summary>
    /// Leaves to the level's quit scene once and logs a quit loss.
    /// </summary>
    void openQuitEndLevel()
    {
        if (exitStarted)
        {
            return;
        }

        exitStarted = true;
        _params.level.openNextSceneOnQuit(this);

        AnalyticsManager.Instance.logLevelLose(_params.level, AnalyticsManager.LoseType.Quit);
    }

    /// <summary>
    /// Leaves to the level's lose scene once and logs a no-moves loss.
    /// </summary>
    void onCloseExtraMovesWindow()
    {
        if (exitStarted)
        {
            return;
        }

        exitStarted = true;
        _params.level.openNextSceneOnLose(this);

        AnalyticsManager.Instance.logLevelLose(_params.level, AnalyticsManager.LoseType.NoMoves);
    }
    
    /// <summary>
    /// Builds the tutorial overlay from the level's table, highlighting the given points.
    /// </summary>
    public void prepareTutorialOverlay(TableRenderer tableRenderer, List<Point> points)
    {
        tableRenderer.createInvertedTable(_params.level.levelInfo.table, _animation.cell_size, points, spriteBackground, _animation);
    }

    public void prepareTutorialOverlayForBoosterUsage(TableRenderer tableRenderer, IEnumerable<Point> points, UI2DSprite boosterSprite)
    {
        tableRenderer.createInvertedTableForBoosterUsage(_params.level.levelInfo.table, _animation.cell_size, points, spriteBackground, _animation, boosterSprite);
    }

    void initBackground()
    {
        spriteBackground.sprite2D = _params.level.getLevelBackground();
    }

    void logAimFinishStatistics()
    {
        
        if (_params.level.isMainLevel())
        {
            ILevelInfoExtra level = _params.level;
            int levelId = level.getDisplayedLevelId();
            if (levelId == 1)
            {
                FirstSession.logFirstSessionStep(FirstSessionEvent.Level1_FinishAim);
            }
            else if (levelId == 2)
            {
                FirstSession.logFirstSessionStep(FirstSessionEvent.Level2_FinishAim);
            }
        }
        
    }

    void logLevelWinStatistics()
    {
        ILevelInfoExtra level = _params.level;
        AnalyticsManager.Instance.logLevelWin(level);

        int levelId = level.getDisplayedLevelId();
        if (levelId == 1 && _params.level.isMainLevel())
        {
            FirstSession.logFirstSessionStep(FirstSessionEvent.Level1_Win);
        }
    }

    /// <summary>
    /// Sets the level's resources on LevelManager, then loads them between two 0.3 s waits, passing
    /// 20 with each of the three tasks.
    /// </summary>
    static LoadingTask getPreloadLoadingTask(Params args)
    {
        LoadingTaskList list = new LoadingTaskList();
        LevelManager.Instance.setLevelResources(args.level.getResourcesHolder());
        
        list.addTask(new WaitLoadingTask(0.3f), 20);
        list.addTask(new LoadingTaskSimple((percents, callback) =>
        {
            var task = args.level.getResourcesHolder().getLoadTask();
            task.prepare();
            task.start(percents, callback);
        }), 20);
        list.addTask(new WaitLoadingTask(0.3f), 20);

        return list;
    }

    static void loadSceneSync(Params args)
    {
        args.level.getResourcesHolder().loadSync();
    }

    /// <summary>
    /// Loads resources synchronously, so only the scene load runs as a task; the callback gets the
    /// scene after init.
    /// </summary>
    public static void openSceneSync(Params args, Callback<LevelScene> callback)
    {
        loadSceneSync(args);

        LoadingTask loadTask = getLoadingTask(args, callback);
        LoadingTaskExecutor.execute(loadTask);
    }

    /// <summary>
    /// Opens the "LevelScene" scene and calls init before the optional callback, so callers receive
    /// a started level.
    /// </summary>
    static LoadingTask getLoadingTask(Params args, Callback<LevelScene> sceneCallback = null)
    {
        return getOpenSceneLoadingTask("LevelScene", (LevelScene scene) =>
        {
            scene.init(args);
            if (sceneCallback != null)
            {
                sceneCallback(scene);
            }
        });
    }

    /// <summary>
    /// Runs the resource preload and then the scene load interactively, passing 80 with the preload
    /// and 20 with the scene load.
    /// </summary>
    public static void openScene(Params args)
    {
        LoadingTaskList list = new LoadingTaskList();

        LoadingTask preloadTask = getPreloadLoadingTask(args);
        LoadingTask loadTask = getLoadingTask(args);

        list.addTask(preloadTask, 80);
        list.addTask(loadTask, 20);

        LoadingScene.executeLoadingTaskInteractive(list, null);
    }
}
