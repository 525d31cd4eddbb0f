/*
 * One aim slot on the score panel, set up by ScoreAims.showAim through init. init stores the task
 * and parent, subscribes to task changes and move ends, and sets the hero icon, or an idle
 * DragonBones clip, and the starting count. In normal mode, changes for the matching part adjust
 * the remaining counter and play the done or arrive animation. In boss mode every change adds to a
 * collected score that drives the parent's boss bar and damage sounds. hide plays an optional win
 * clip and then the hide animation; onHideFinished destroys the object.
 */
using UnityEngine;

public class ScoreAim : MonoBehaviour
{
    /// <summary>
    /// Hashed once, so hitAnimation can compare it with the current state's fullPathHash.
    /// </summary>
    private static readonly int AimPart_Hit = Animator.StringToHash("AimPart_Hit");

    public CandyLabel labelQuantity;
    public UI2DSprite heroSprite;
    public UI2DSprite taskIconSprite;
    
    
    AimPart task;
    
    public AudioClip soundAimDone;
    public AudioClip soundAimAppear;
    
    public Animator animator;

    private GameStatus gameStatus;
    private ScoreAims parent;
    private int remaining;
    
    private int multitask_total_score;
    private int multitask_collected_score;

    bool marked_as_done;
    bool hide_started;
    bool is_bossmode;
    /// <summary>
    /// Negative counts are clamped to zero, so setRemaining(-1) acts as 0. The done and undone
    /// animations fire only on a transition tracked by marked_as_done, so repeated zeros play it
    /// once.
    /// </summary>
    void setRemaining(int count)
    {
        if (count < 0) count = 0;

        if (count == 0 && !marked_as_done)
        {
            marked_as_done = true;
            markAsDone();
        }
        else if (count > 0 && marked_as_done)
        {
            marked_as_done = false;
            unmarkAsDone();
        }
        if (count != remaining)
        {
            remaining = count;
            labelQuantity.text = remaining.ToString();
        }
    }

    /// <summary>
    /// In boss mode the slot itself is the target; otherwise it is the task icon.
    /// </summary>
    public Vector3 getAimPosition()
    {
        if (is_bossmode)
        {
            return transform.position;
        } else
        {
            return taskIconSprite.transform.position;
        }
    }

    /// <summary>
    /// markAsDone, unmarkAsDone and hitAnimation do nothing once hide_started is set, so they
    /// cannot replace the hide animation.
    /// </summary>
    void markAsDone ()
    {
        if (!hide_started)
        {
            animator.Play("AimPart_Done");
            SoundManager.playEffectOnce(soundAimDone, 200);
        }
    }

    void unmarkAsDone ()
    {
        if (!hide_started)
        {
            animator.Play("AimPart_Arrive");
        }
    }

    void hitAnimation ()
    {
        if (!hide_started)
        {
            // The hit animation is not restarted while already playing, but the damage sound call
            // still runs on every hit.
            if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash != AimPart_Hit)
                animator.Play(AimPart_Hit);

            SoundManager.playEffectOnce(parent.parent.soundBossDamage, 500);
        }
    }

    DragonBones.Unity.UIDragonBones uiDragonBones;

    /// <summary>
    /// If a "&lt;helperTextureId&gt;-win" clip exists, it plays once on the hero renderer with
    /// playHideAnimation as its completion callback; otherwise the hide animation starts at once.
    /// </summary>
    public void hide ()
    {

        var winAnimation = GlobalIconStorage.Instance.heroesLevelAnimations.getClip(task.helperTextureId + "-win");
        if (DragonBones.Unity.DragonBonesClip.isValid(winAnimation))
        {
            uiDragonBones = createDragonBonesRenderer();
            if (uiDragonBones != null)
            {
                setupDragonBones();
                uiDragonBones.playClip(winAnimation, 1, playHideAnimation);
            }
        } else
        {
            playHideAnimation();
        }

    }

    /// <summary>
    /// The hide_started guard makes the hide animation and sound run only once.
    /// </summary>
    private void playHideAnimation()
    {
        if (!hide_started)
        {
            hide_started = true;
            animator.Play("AimPart_Hide");
            SoundManager.playEffectOnce(soundAimAppear, 100);
        }
    }

    private void updateProgressBar ()
    {
        // Percentage of the boss total collected, capped at 100; the bar shows what is left.
        // Example: 30 of 120 gives 25, so setBossProgress(75).
        float progress = 100f * multitask_collected_score / multitask_total_score;
        if (progress > 100f) progress = 100f;

        parent.setBossProgress(100f - progress);
    }

    /// <summary>
    /// Set by any boss-mode change and cleared at each move end, so onMoveEnd can tell whether the
    /// move did damage.
    /// </summary>
    bool damageDuringMove;

    private void onTaskChanged(int part_id, int diff)
    {
        if (is_bossmode)
        {
            multitask_collected_score += diff;
            updateProgressBar();
            damageDuringMove = true;

            // The full-damage sound plays once, the first time collected reaches the total; later
            // changes play the hit animation.
            if (!fullDamagePlayed && multitask_collected_score >= multitask_total_score)
            {
                fullDamagePlayed = true;
                SoundManager.playEffectOnce(parent.parent.soundBossFullDamage, 500);
            } else
            {
                hitAnimation();
            }
        } else
        if (part_id == task.partId)
        {
            setRemaining(remaining + diff);
        }
    }

    /// <summary>
    /// OnDisable reads gameStatus and parent to remove these listeners, so it relies on init having
    /// run.
    /// </summary>
    private void onStart()
    {
        gameStatus.signalTaskChanged.AddListener(onTaskChanged);
        parent.parent.signalOnMoveEnd.AddListener(onMoveEnd);
    }

    void OnDisable()
    {
        gameStatus.signalTaskChanged.RemoveListener(onTaskChanged);
        parent.parent.signalOnMoveEnd.RemoveListener(onMoveEnd);
    }

    void onMoveEnd()
    {
        if (is_bossmode)
        {
            if (!damageDuringMove)
            {
                SoundManager.playEffectOnce(parent.parent.soundBossNoDamage, 300);
            }

            damageDuringMove = false;
        }
    }

    /// <summary>
    /// Brings the shown count back in line with the task's own remaining value and logs both values
    /// when they differ.
    /// </summary>
    public void synchonizeAimScores()
    {
        if (remaining != task.remaining)
        {
            Debug.LogWarning("Sync aims rem=" + remaining + " real=" + task.remaining);
            setRemaining(task.remaining);
        }
    }

    
    bool fullDamagePlayed;

    /// <summary>
    /// parent and is_bossmode are set before updateProgressBar, which calls parent.setBossProgress;
    /// in boss mode the bar starts at 100 because nothing is collected yet.
    /// </summary>
    public void init(AimPart newTask, GameStatus game_status, 
        bool isBossmode, ScoreAims parentScoreAims)
    {
        parent = parentScoreAims;
        is_bossmode = isBossmode;

        if (isBossmode)
        {
            multitask_total_score = game_status.tasks.totalScore;
            updateProgressBar();
        }

        this.task = newTask;
        this.gameStatus = game_status;

        onStart();

        heroSprite.sprite2D = GlobalIconStorage.Instance.heroIcons.getIcon(newTask.helperTextureId);
        var heroIdleAnimation = GlobalIconStorage.Instance.heroesLevelAnimations.getClip(newTask.helperTextureId + "-idle");

        if (DragonBones.Unity.DragonBonesClip.isValid(heroIdleAnimation)) {
            uiDragonBones = createDragonBonesRenderer();
            if (uiDragonBones != null)
            {
                setupDragonBones();
                uiDragonBones.playInifiniteClip(heroIdleAnimation);
            }
        }

        if (!is_bossmode)
        {
            setRemaining(newTask.remaining);
            taskIconSprite.sprite2D = GlobalIconStorage.Instance.aimIcons.getIcon(newTask.getIconName());
        }

        animator.GetBehaviour<AimPartDestroyOnEnd>().parent = this;
    }

    private DragonBones.Unity.UIDragonBones createDragonBonesRenderer ()
    {
        // AddMissingComponent reuses a renderer already present, so the idle and win clips share
        // one component on the hero sprite.
        return NGUITools.AddMissingComponent<DragonBones.Unity.UIDragonBones>(heroSprite.gameObject);
    }

    /// <summary>
    /// The static sprite is disabled and its depth and size are copied, so the animation takes its
    /// place.
    /// </summary>
    private void setupDragonBones ()
    {
        heroSprite.enabled = false;
        uiDragonBones.depth = heroSprite.depth;
        uiDragonBones.height = heroSprite.height;
        uiDragonBones.width = heroSprite.width;
    }

    public void onHideFinished ()
    {
        NGUITools.Destroy(gameObject);
    }
}
