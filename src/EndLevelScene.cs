/*
 * Shows what follows a finished level, then leaves for the map or straight back into the level.
 * getLoadingTask opens the scene, and init stores the params, hides the win view, sets the level's
 * background and starts the music. Once the scene is visible, createGUI may first show a
 * starter-booster hint, but never after a win. It then plays the win animation on a win, or opens
 * the level pop-up in lose or quit mode. Every path ends in openLevelOnMap, with playerNextLevel,
 * or in a retry that spends a life before opening LevelScene.
 */
using System.Collections.Generic;
using UnityEngine;
using Sources.Economics.Boosters;
using Sources.Economics.Lives;
using Sources.PopUps.LevelPopUp;

public class EndLevelScene : GameScene {
    
    public WinModeEndLevelScene         winMode;
    public UI2DSprite spriteBackground;
    
    public AudioClip Sound_Background;
    
    
    public class Params {
        public ILevelInfoExtra level;
        public LevelEndType endType;
        public int score;
    };
    
    LevelEndType level_end_type;
    /// <summary>
    /// Set when the lose or quit pop-up opens. Retry reads its selected boosters.
    /// </summary>
    LevelPopUp level_popup;
    Params _params;

    protected override void onStartFullyVisible()
    {
        createGUI ();
    }

    void init(Params args) {
        _params = args;

        level_end_type = args.endType;
        
        hideWinMode();
        initBackground();
        
        SoundManager.playBackgroundMusic(Sound_Background);
    }

    void createGUI() {

        // The hint is skipped after a win even when the booster manager asks for it.
        if (BoosterManager.Instance.shouldShowStarterBoosterHint() && level_end_type != LevelEndType.WinLevel)
        {
            openHintForStarterBoostersPopUp();
        }
        else
        {
            openLevelResult();
        }

    }

    void openLevelResult()
    {
        if (level_end_type == LevelEndType.WinLevel) {
            onWinLevel();
        }else{
            openLevelPopUp();
        }
    }

    /// <summary>
    /// Sets alpha to 0 and deactivates the win view, which stays hidden until onWinLevel activates
    /// it.
    /// </summary>
    void hideWinMode() {
        UIPanel panel = (UIPanel)this.winMode.gameObject.GetComponent<UIPanel>();
        panel.alpha = 0;
        
        this.winMode.gameObject.SetActive(false);
    }

    void openHintForStarterBoostersPopUp()
    {
        Booster recommendedBooster = BoosterManager.Instance.getMaxStartingBooster();

        HintForStarterBoostersPopUp.Params popupParams = new HintForStarterBoostersPopUp.Params();
        popupParams.recommendedBooster = recommendedBooster;
        
        // Both pop-up signals continue to openLevelResult. Using the booster first makes the
        // recommended booster the only active one.
        popupParams.signalOnUseBooster.AddListener(() =>
        {
            BoosterManager.Instance.setActiveBoosters(new List<Booster> {recommendedBooster});
            openLevelResult();
        });
        
        popupParams.signalOnClose.AddListener(() => { openLevelResult(); });

        HintForStarterBoostersPopUp.createPopUp(this, popupParams);
    }

    void openLevelPopUp() {
        LevelPopUp.Params args = new LevelPopUp.Params();
        args.level = this._params.level;

        // A win never reaches here. Any other end type keeps the default mode from Params.
        if (this.level_end_type == LevelEndType.LoseLevel) {
            args.mode = LevelPopUp.Mode.LoseLevel;
        }else if (this.level_end_type == LevelEndType.Quit) {
            args.mode = LevelPopUp.Mode.Quit;
        }
        
        LevelPopUp.createPopUp(this, args, delegate(LevelPopUp openedLevelPopup)
        {
            openedLevelPopup.signalRetryClick.AddListener(onPopUpRetryClick);
            openedLevelPopup.signalOnClose.AddListener(onPopUpCloseClick);

            this.level_popup = openedLevelPopup;
        });
    }
    
    void onWinLevel() {
        WinModeEndLevelScene.Params winParams = new WinModeEndLevelScene.Params();
        winParams.score = this._params.score;
        // The win view's layers sit 1 to 3 above this scene's depth, with the animation on top.
        winParams.winModeDepth = this.myDepth + 1;
        winParams.uiZoneDepth = this.myDepth + 2;
        winParams.animationDepth = this.myDepth + 3;
        winParams.levelId = this._params.level.getDisplayedLevelId();

        // When the win animation ends, the flow goes to the map at the player's next level.
        winMode.signalAnimationEnd.AddListener(onPopUpNextClick);
        
        this.winMode.gameObject.SetActive(true);
        winMode.init(winParams);
    }
    
    void initBackground()
    {
        this.spriteBackground.sprite2D = this._params.level.getLevelBackground();
    }
    
    void onPopUpRetryClick() {
        this.openDirectLevel(this._params.level, this.level_popup.selectedBoosters);
    }
    
    void onPopUpCloseClick() {
        this.onPopUpNextClick();
    }
    
    void onPopUpNextClick() {
        // Uses the player's next level, not the one just played.
        int next_level_id = LevelManager.Instance.playerNextLevel;
        openLevelOnMap(next_level_id);
    }

    void openDirectLevel(ILevelInfoExtra level, List<Booster> boosters) {
        // When no life can be used, the map opens with its lives pop-up instead of the level.
        if (LifeManager.Instance.useLife()) {
            LevelScene.openScene(new LevelScene.Params {level = level, startingBoosters = boosters});
        }else{
            var
                args = new ChooseLevelScene.Params();

            args.showLifePopUp = true;
            LevelManager.Instance.openChooseLevelScene(args);
        }
    }
    
    void openLevelOnMap(int level_id) {
        
        var
       
        args = new ChooseLevelScene.Params();
        args.showNextLevel = true;
        args.nextLevelId = level_id;
        // Passed on to the map's start routes as hasJustWonLevel.
        args.hasJustWonLevel = level_end_type == LevelEndType.WinLevel;

        if (level_id == LevelManager.Instance.playerNextLevel)
        {
            LevelManager.Instance.openChooseLevelScene(args);
        }
        else
        {
            LevelManager.Instance.openChooseLevelScene(args);
        }
    }

    public static LoadingTask getLoadingTask(Params args) {
        return GameScene.getOpenSceneLoadingTask<EndLevelScene>("EndLevelScene", (EndLevelScene scene) => {
            scene.init(args);
        });
    }

    
}
