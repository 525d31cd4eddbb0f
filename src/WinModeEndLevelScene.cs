/*
 * Plays the win popup at the end of a level. It fades in with the score, then on the first click
 * flies coins and a star into the HUD counters, may run a grow-up event gift animation, and
 * finally raises signalAnimationEnd. init must run first: it stores the Params, sets depths and
 * disables HUD buttons. It also subtracts the score and one star from the animating counters so
 * the flights add them back, and hooks both the get button and the black overlay to onGetClick.
 * Coin steps follow the coin animation's progress signals, and the star's landing starts the gift
 * sequence when the event bar shows at gift time.
 */
using System.Collections;
using UnityEngine;
using Sources.Economics.Coins.UI;
using Sources.World.Tasks.UI;
using Sources.Economics.GrowUpEvent;
using Sources.common.eventBar;
using Sources.common.girlEndLevel;

public class WinModeEndLevelScene : MonoBehaviour
{
    public GameObject prefabTableSprite;

    public UIPanel animationZone;
    public UIPanel UIZone;
    public UI2DSprite starSprite;
    public GameObject star;

    public CandyButton getButton;

    public UIButton coinsGUI;
    public UIButton starsGUI;
    public UIButton livesGUI;
    public UIButton crystalsGUI;
    public UI2DSprite coinsGUISprite;
    public UI2DSprite starsGUISprite;
    public UIButton plusCoinsButton;
    public UIButton plusCrystalsButton;
    public CoinsQuantityAutoupdate coinsQuantity;
    public StarsQuantityAutoupdate starsQuantity;


    public CandyLabel labelScore;
    public UTweenable scoreHolderNode;

    public CandyLabel rewardLabel;

    public GrowUpEventReward growUpEventReward;
    public GrowUpEventBar growUpEventBar;


    public UTweenable heroNode;

    [SerializeField]
    private GirlEndLevel girlEndLevel;

    /// <summary>
    /// True only when init found the grow-up event running and initialised the bar. Together with
    /// isGrowUpEventGiftTime, it gates the gift sequence and the longer final pause.
    /// </summary>
    private bool isEventBarShown;
    
    private Vector2 starSize = new Vector2(0f, 0f);
    private Vector2 starPosInAnimationZone = new Vector2(0f, 0f);

    /// <summary>
    /// Set in init to the star sprite width times 0.8, the value of FADE_IN_COINS_TEXT_DURATION; a
    /// 100-wide star gives 80.
    /// </summary>
    private int giftBoxSize;

    public BlackOverlay blackOverlay;

    public AudioClip soundWinMode;

    // fly animations
    public CoinsFlyAnimation coinsFlyAnimation;
    public StarFlyAnimation starFlyAnimation;

    public SignalVoid signalAnimationEnd = new SignalVoid();

    private const float SHOW_UP_SCENE_DURATION = 0.6f;
    private const float ANIMATION_DURATION = 1f;

    /// <summary>
    /// Score not yet added back to coinsQuantity; the last step adds whatever remains, so rounding
    /// in scoreToAddOneTime is absorbed there.
    /// </summary>
    private int scoreToAddDuringAnimation;
    /// <summary>
    /// Score divided by 10 with integer division; a score of 1234 gives 123 per step.
    /// </summary>
    private int scoreToAddOneTime;
    private const int TIMES_TO_ADD_SCORE = 10; 
    private const int COINS_INITIAL_SIZE = 77;
    private const float PAUSE_BETWEEN_ADD_SCORE = 0.01f;
    private const float PAUSE_BETWEEN_STARS = 0.04f;
    private const float FADE_IN_COINS_TEXT_DURATION = 0.8f;
    private const float PAUSE_BEFORE_OPEN_CHOOSE_LEVEL_SCENE = 0.55f;

    //star animation
    private const float STARS_WAY_PRECISION = 0.05f;

    // event gift
    private const float GIFT_ANIMATION_DURATION = 0.6f;
    private const float FADE_DURATION_BEFORE_GIFT_ANIMATION = 0.08f;
    private int growUpEventGiftNumber = -1;

    private float pauseAfterGiftAnimation;
    private bool isGrowUpEventTime;
    private bool isGrowUpEventGiftTime;

    /// <summary>
    /// Makes onGetClick act only once, although both the button and the overlay call it.
    /// </summary>
    private bool isClicked;

    public class Params
    {
        public int winModeDepth;
        public int uiZoneDepth;
        public int animationDepth;
        public int score;
        public int levelId;
    }
  
        /// <summary>
        /// Set by init and read by the later methods, so none of them may run before init.
        /// </summary>
        WinModeEndLevelScene.Params winParams;
    
    private UTweenManager _tween;
    /// <summary>
    /// Created on first use, adding a UTweenManager to this GameObject if none is there.
    /// </summary>
    private UTweenManager tween
    {
        get
        {
            if (_tween == null)
                _tween = NGUITools.AddMissingComponent<UTweenManager>(gameObject);
            return _tween;
        }
    }

    public void init(WinModeEndLevelScene.Params args)
    {
        SoundManager.playEffect(soundWinMode);
        winParams = args;

        starSize = new Vector2(starSprite.width, starSprite.height);
        giftBoxSize = (int)(starSize.x * FADE_IN_COINS_TEXT_DURATION);
        // The star's position in animationZone's local space; it is the reference point for the
        // coin, star and gift flight paths.
        starPosInAnimationZone = animationZone.transform.InverseTransformPoint(star.transform.position);  
        
        scoreToAddOneTime = winParams.score / TIMES_TO_ADD_SCORE;
        scoreToAddDuringAnimation = winParams.score;

        setDepth();
        disableGUIButtons();

        // Extra wait before the end when the gift plays: 1.28 seconds plus the bar's own gift
        // animation time.
        pauseAfterGiftAnimation = 1.2800001f + growUpEventBar.GiftAnimationDuration;

        isGrowUpEventTime = GrowUpEventManager.Instance.isGrowUpEventNow();
        isGrowUpEventGiftTime = GrowUpEventManager.Instance.isGiftTime();
        growUpEventGiftNumber = GrowUpEventManager.Instance.getGiftNumber();

        prepareGUI();
        // Event bar progress is updated only once the fade-in has finished.
        showUp(updateEventBarProgress);

        getButton.signalOnClick.AddListener(onGetClick);
        blackOverlay.signalOnClick.AddListener(onGetClick);

        girlEndLevel.hideJarAnimation();

        logSceneOpenEvent();
    }

    private void disableGUIButtons()
    {
        plusCoinsButton.isEnabled = false;
        plusCrystalsButton.isEnabled = false;
        coinsGUI.isEnabled = false;
        livesGUI.isEnabled = false;
        starsGUI.isEnabled = false;
        crystalsGUI.isEnabled = false;
    }

    private void prepareGUI()
    {
        coinsQuantity.enableAnimationMode();
        // The counters show the totals minus this win, and animation mode lets the flights add it
        // back; onLastCoinAdded switches the mode off again.
        coinsQuantity.substractCount(winParams.score);

        starsQuantity.enableAnimationMode();
        starsQuantity.substractCount(1);

        labelScore.text = winParams.score.ToString();

        growUpEventReward.gameObject.SetActive(false);

        showEventBar();
    }

    private void showEventBar()
    {
        if (isGrowUpEventTime)
        {
            growUpEventBar.init(winParams.levelId, growUpEventGiftNumber);
            isEventBarShown = true;
        }
        else
        {
            growUpEventBar.gameObject.SetActive(false);
        }
    }

    private void updateEventBarProgress()
    {
        if (isEventBarShown)
        {
            // Runs after the fade-in and does nothing when the bar was hidden.
            growUpEventBar.update(1f);
        }
    }

    private void onGetClick()
    {
        if (!isClicked)
        {
            launchAnimations();

            // Disabling the button leaves the overlay as the only other trigger, which isClicked
            // already blocks.
            getButton.isEnabled = false;

            isClicked = true;
            logSceneNextLevelEvent();
        }
    }

    private void launchGiftAnimation()
    {
        Vector2 targetPos = starPosInAnimationZone;
        // The gift target sits 30% of the gift size below the star's y, and maxPos sits 70% of the
        // star width below it.
        targetPos.y = targetPos.y - (giftBoxSize * 0.3f);
          
        Vector2 maxPos = starPosInAnimationZone;
        maxPos.y = maxPos.y - (starSize.x * 0.7f);

        GrowUpEventBar.GiftParams giftParams = new GrowUpEventBar.GiftParams
        {
            parent = animationZone.gameObject,
            prefabTableSprite = prefabTableSprite,
            giftDepth = animationZone.depth + 3,
            targetPos = targetPos,
            size = giftBoxSize,
            maxPos = maxPos
        };

        // The label appears near the end of the gift flight, and the reward panel appears at its
        // end.
        growUpEventBar.signalNearlyEndAnimation.AddListener(showRewardLabel);
        growUpEventBar.signalEndAnimation.AddListener(showEventReward);
        growUpEventBar.launchGiftAnimation(giftParams, GIFT_ANIMATION_DURATION);
    }

    private void showRewardLabel()
    {
        // Scale jumps to 1.3 at once, with zero duration, and the label then fades in.
        rewardLabel.text = "Reward";

        UTweenable rewardLabelTweenable = rewardLabel.gameObject.GetComponent<UTweenable>();
        tween.runAction(rewardLabelTweenable,
             UTweenAction.ScaleTo(0f, 1.3f)
                .then(UTweenAction.FadeToWidget(FADE_DURATION_BEFORE_GIFT_ANIMATION, 1f)),
             0);
    }

    private void showEventReward()
    {
        growUpEventReward.gameObject.SetActive(true);
        int giftLevel = GrowUpEventManager.Instance.getGiftLevel();
        growUpEventReward.init(growUpEventGiftNumber, giftLevel);
    }

    private void prepareSceneForGiftAnimation(CallbackVoid callback)
    {
        // Hero and reward label fade out together; only the label's fade carries the callback, and
        // both fades take the same time.
        tween.runAction(heroNode, UTweenAction.FadeToWidget(FADE_DURATION_BEFORE_GIFT_ANIMATION, 0f), 0);

        UTweenable rewardLabelTweenable = rewardLabel.gameObject.GetComponent<UTweenable>();
        tween.runAction(rewardLabelTweenable,
             UTweenAction.FadeToWidget(FADE_DURATION_BEFORE_GIFT_ANIMATION, 0f).
                then(UTweenAction.CallFunc(callback)), 0);
    }

    private void prepareSceneAndLaunchGiftAnimationIfItsTime()
    {
        // Needs both the shown event bar and gift time; otherwise the star landing only adds the
        // star.
        if (isEventBarShown && isGrowUpEventGiftTime)
            prepareSceneForGiftAnimation(launchGiftAnimation);
    }


    private void setDepth()
    {
        UIPanel winModePanel = gameObject.GetComponent<UIPanel>();
        winModePanel.depth = winParams.winModeDepth;

        animationZone.depth = winParams.animationDepth;
        UIZone.depth = winParams.uiZoneDepth;
    }

    private void showUp(CallbackVoid callback)
    {
        UTweenable winModeTweenable = gameObject.GetComponent<UTweenable>();
        // Fades the whole popup in over 0.6 seconds, then runs the callback.
        tween.runAction(winModeTweenable,  UTweenAction.FadeToWidget(SHOW_UP_SCENE_DURATION, 1f).then(UTweenAction.CallFunc(callback)), 0);
    }

    private void launchAnimations()
    {
        // The score text fades out over 0.8 seconds while the coins and the star fly.
        tween.runAction(scoreHolderNode, UTweenAction.FadeToWidget(FADE_IN_COINS_TEXT_DURATION, 0f), 0);

        launchCoinsFlyAnimation();
        launchStarAnimation();
    }

    private void launchCoinsFlyAnimation()
    {
        // Coins start at 77 units, shrink to the HUD coin icon height, and pass a point 70% of the
        // star width left of the star.
        CoinsFlyAnimation.Params coinsAnimationParams = new CoinsFlyAnimation.Params
        {
            depth = winParams.animationDepth + 1,
            startSize = COINS_INITIAL_SIZE,
            endSize = coinsGUISprite.height,
            maxPos = new Vector2(starPosInAnimationZone.x - 0.7f * starSize.x, starPosInAnimationZone.y),
        };

        coinsFlyAnimation.init(coinsAnimationParams);
        coinsFlyAnimation.signalOnPartOfCoinsFinishedFlying.AddListener(onPartOfCoinsFinishedFlying);
        coinsFlyAnimation.fly();
    }

    void onPartOfCoinsFinishedFlying(int progressPercents)
    {
        StartCoroutine(addCoins(progressPercents));
    }

    /// <summary>
    /// With a score of 1234, each non-last step adds 123 and lowers the remainder by 123; the last
    /// step adds the whole remainder.
    /// </summary>
    private void addCoinsOneTime(bool isLastCoin)
    {
        int scoreToAdd;

        if (isLastCoin){
            scoreToAdd = scoreToAddDuringAnimation;
        }
        else{
            scoreToAdd = scoreToAddOneTime;
            scoreToAddDuringAnimation -= scoreToAddOneTime;
        }
          
        coinsQuantity.addCount(scoreToAdd);

        if (isLastCoin)
            StartCoroutine(onLastCoinAdded());
    }

    IEnumerator onLastCoinAdded()
    {
        float finalPause = PAUSE_BEFORE_OPEN_CHOOSE_LEVEL_SCENE;
        // With the gift, the wait is 0.55 + 1.28 seconds plus the bar's gift duration before the
        // counters leave animation mode.
        if (isEventBarShown && isGrowUpEventGiftTime)
            finalPause += pauseAfterGiftAnimation;

        yield return new WaitForSeconds(finalPause);

        coinsQuantity.disableAnimationMode();
        starsQuantity.disableAnimationMode();
        // Detaching stops further coin signals from adding score after the end.
        coinsFlyAnimation.signalOnPartOfCoinsFinishedFlying.RemoveListener(onPartOfCoinsFinishedFlying);
        signalAnimationEnd.Invoke();
    }

    IEnumerator addCoins(int progressPercents)
    {
        yield return new WaitForSeconds(PAUSE_BETWEEN_ADD_SCORE);
        addCoinsOneTime(false);
        yield return new WaitForSeconds(PAUSE_BETWEEN_ADD_SCORE);
        // Each progress signal adds two steps; only the signal at exactly 100 percent ends the
        // sequence.
        bool isLastCoin = (progressPercents == 100);
        addCoinsOneTime(isLastCoin);
    }
        
    private void launchStarAnimation()
    {
        // The flying star ends at 86% of the HUD star width.
        int starWidth = (int)(starsGUISprite.width * 0.86f);
        
        Vector2 maxPos = starPosInAnimationZone;
        float maxPosOffsetX = 0.7f * starSize.x;
        maxPos.x += maxPosOffsetX;
        float maxPosOffsetY = 0.1f * starSize.y;
        maxPos.y -= maxPosOffsetY;

        Vector2 endStarPos = animationZone.transform.InverseTransformPoint(starsGUISprite.transform.position);
        // Example: a 50-wide HUD star gives starWidth 43 and moves the end x left by 25 − 13.76 =
        // 11.24.
        endStarPos.x -= 0.5f * starsGUISprite.width - 0.32f * starWidth;

        // Depth is one above the coins, so the star draws over them.
        StarFlyAnimation.Params starFlyAnimationParams = new StarFlyAnimation.Params
        {
            starsCount = 1,
            startPos = starPosInAnimationZone,
            startSize = Mathf.RoundToInt(starSize.y),
            maxPos = maxPos,
            endPos = endStarPos,
            endSize = starWidth,
            depth = winParams.animationDepth + 2,
            duration = ANIMATION_DURATION,
            pauseBetweenStarWays = PAUSE_BETWEEN_STARS,
            starsWayPrecision = STARS_WAY_PRECISION,
            starsWaySize = 0.07f * starSize.y
        };

        starFlyAnimation.init(starFlyAnimationParams);
        // The static star is hidden when a flight starts and again right after fly().
        starFlyAnimation.signalOnStarStartFlying.AddListener((starIndex) => { star.SetActive(false); });
        starFlyAnimation.signalOnPartOfStarsFinishedFlying.AddListener(onFinishStarAnimation);

        starFlyAnimation.fly();
        star.SetActive(false); 
    }

    void onFinishStarAnimation(int progressPercents)
    {
        addStar();
        prepareSceneAndLaunchGiftAnimationIfItsTime();
    }

    private void addStar()
    {
        starsQuantity.addCount(1);
    }

    private void logSceneNextLevelEvent()
    {
        // First-session analytics for chosen levels; level 12 also logs the aha moment.
        if (winParams.levelId == 4)
        {
            Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level4_EndLevelPopUp_Continue);
        }
        else if (winParams.levelId == 5)
        {
            Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level5_EndLevelPopUp_Continue);
        }
        else if (winParams.levelId == 6)
        {
            Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level6_EndLevelPopUp_Continue);
        }
        else if (winParams.levelId == 7)
        {
            Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level7_EndLevelPopUp_Continue);
        }
        else if (winParams.levelId == 8)
        {
            Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level8_EndLevelPopUp_Continue);
        }
        else if (winParams.levelId == 9)
        {
            Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level9_EndLevelPopUp_Continue);
        }
        else if (winParams.levelId == 12)
        {
            Statistics2.logAhaMoment();
            Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level12_EndLevelPopUp_Continue);
        }
        else if (winParams.levelId == 14)
        {
            Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level14_EndLevelPopUp_Continue);
        }
        else if (winParams.levelId == 17)
        {
            Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level17_EndLevelPopUp_Continue);
        }
        else if (winParams.levelId == 20)
        {
            Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level20_EndLevelPopUp_Continue);
        }
    }

    private void logSceneOpenEvent()
    {
        // Open-event analytics only for levels 2 and 3.
        if (winParams.levelId == 2)
        {
            Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level2_EndLevelPopUp);
        }
        else if (winParams.levelId == 3)
        {
            Sources.Platform.Analytics.FirstSession.logFirstSessionStep(Sources.Platform.Analytics.FirstSessionEvent.Level3_EndLevelPopUp);
        }
    }
}
