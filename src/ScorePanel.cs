/*
 * Top score panel. init ties the moves and score labels to GameStatus signals, passes the level to
 * the aims panel, and hides the back panel, score label and coin sprite. showLevelEndCoins
 * switches to the end-of-level look by hiding aims, boosters, moves and level id, then starts the
 * given end-level animation. When its start clip finishes, the score and coins appear with bounce
 * tweens. The panel also holds the boss sounds and the signalOnMoveEnd that ScoreAim slots listen
 * to.
 */
using UnityEngine;
using Sources.common.girlEndLevel;

public class ScorePanel : MonoBehaviour
{
    public CandyLabel labelLevelId;
    public CandyLabel labelMoves;
    public ScoreAims aims;

    public Transform plus5;

    public CandyLabel labelScore;
    public UI2DSprite coinsSprite;
    public UIPanel backPanel;
    public GirlEndLevel girlEndLevel;
    public GirlEndLevel grandpaEndLevel;
    public UI2DSprite movesPanelLevelEnd;
    public UI2DSprite boosterPlusIcon;
    public BoosterPanel boosterPanel;
    public Transform movesSprite;

    [Header("Sounds")]
    public AudioClip basicScoreAdded;
    public AudioClip soundBossNoDamage;
    public AudioClip soundBossDamage;
    public AudioClip soundBossFullDamage;
    
    private GameStatus game_status;
    private ILevelInfoExtra level_info;
    private UTweenManager _tween;

    /// <summary>
    /// The tween manager is added on first use, reusing one already on the object.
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

    public SignalVoid signalOnMoveEnd = new SignalVoid();

    public void init(GameStatus newGameStatus, ILevelInfoExtra newLevelInfo)
    {
        // The "+5" marker stays hidden until addAdditionalMovesLabel shows it.
        plus5.gameObject.SetActive(false);

        game_status = newGameStatus;
        level_info = newLevelInfo;
        initDesign();
    }

    /// <summary>
    /// initAims reads level_info, so init assigns it before calling this.
    /// </summary>
    void initDesign()
    {
        // For example, displayed id 12 becomes "-12-".
        labelLevelId.text = "-" + level_info.getDisplayedLevelId() + "-";

        initMoves();
        initScore();
        initAims();
        backPanel.gameObject.SetActive(false);
        
        labelScore.gameObject.SetActive(false);
        coinsSprite.gameObject.SetActive(false);
    }

    private void updateMoves()
    {
        int movesRemaining = game_status.moves;
        labelMoves.text = movesRemaining.ToString();
    }

    void hideBoosterPlusIcon()
    {
        boosterPlusIcon.gameObject.SetActive(false);
    }


    void updateScore()
    {
        labelScore.text = LevelManager.formatScore(game_status.score);
    }

    /// <summary>
    /// The label is filled once right away, then kept current by the signal.
    /// </summary>
    private void initMoves()
    {
        updateMoves();
        game_status.signalMovesChanged.AddListener(updateMoves);
    }

    private void initScore()
    {
        updateScore();
        game_status.signalScoreChanged.AddListener(updateScore);
    }

    public void showLevelEndCoins(int depth, GirlEndLevel endLevelAnimation)
    {
        aims.hideAimsDownParts();
        aims.hidePandingPanel();
        aims.hideBossPanel();
        hideBoosterPlusIcon();
        labelMoves.gameObject.SetActive(false);

        // Clearing this object's own sprite removes the moves panel background while the object
        // stays active.
        UI2DSprite movesPanelSpite = gameObject.GetComponent<UI2DSprite>();
        movesPanelSpite.sprite2D = null;

        labelLevelId.gameObject.SetActive(false);
        movesSprite.gameObject.SetActive(false);
        boosterPanel.gameObject.SetActive(false);
        showGirlAnimation(depth, endLevelAnimation);
    }

    void showGirlAnimation(int depth, GirlEndLevel endLevelAnimation)
    {

        backPanel.depth = depth;
        backPanel.gameObject.SetActive(true);
        
        endLevelAnimation.showJarAnimation();
        // The score reveal waits for the start clip; GirlEndLevel raises this signal after that
        // clip ends.
        endLevelAnimation.signalStartAnimationEnded.AddListener(showScore);

    }

    

    void showScore()
    {
        labelScore.gameObject.SetActive(true);
        coinsSprite.gameObject.SetActive(true);
        animateCoinsSprite();
        animateScoreLabel();
    }

    void animateCoinsSprite()
    {
        SoundManager.playEffect(basicScoreAdded);
        UTweenable widget = coinsSprite.GetComponent<UTweenable>();
        // Coins grow to 1.2 and settle back to 1 over 0.6 seconds.
        tween.runAction(widget, UTweenAction.ScaleTo(0.3f, 1.2f)
            .then(UTweenAction.ScaleTo(0.3f, 1)), 0);
    }

    void animateScoreLabel()
    {
        UTweenable widget = labelScore.GetComponent<UTweenable>();
        // The label does the same bounce with ease-out on each half, 0.8 seconds in total.
        tween.runAction(widget, UTweenAction.Ease(Easing.EaseOut,
            UTweenAction.ScaleTo(0.4f, 1.2f)
            .then(UTweenAction.Ease(Easing.EaseOut,
                UTweenAction.ScaleTo(0.4f, 1))
            )
            ), 0);
    }

    void initAims()
    {
        aims.init(game_status, level_info.levelInfo, this);
    }


    public void disableBoosters ()
    {
        boosterPanel.disableBoosters();
    }

    public void enableBoosters()
    {
        boosterPanel.enableBoosters();
    }

    public void addAdditionalMovesLabel()
    {
        this.plus5.gameObject.SetActive(true);
    }
}
