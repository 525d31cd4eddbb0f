/*
 * Aim panel that lays out up to tasks.maxActive ScoreAim slots, or in boss mode a single boss slot
 * with a shared progress bar. init reads the task list, fills the slots list with nulls, and picks
 * layout states from the active count and the part count. showAim instantiates a prefab into a
 * slot, positions it and calls ScoreAim.init. hideAim empties the slot before asking the aim to
 * hide itself. The parent ScorePanel supplies the score position and the sounds and move-end
 * signal that the aims use.
 */
using UnityEngine;
using System.Collections.Generic;
using Sources.DeveloperTools.StateLayout;

public class ScoreAims : AimPanelProtocol
{
    [StateLayoutEnum]
    public enum BoosAimsMode
    {
        AimOne, AimTwo, AimThree, AimFour
    }

    [StateLayoutEnum]
    public enum OrdersQuantityMode
    {
        One, Two, Three, None
    }

    public StateLayout stateLayout;
    public StateLayout ordersStateLayout;

    private GameStatus game_status;
    private AimList tasks;

    public Transform aimPlace;
    public GameObject prefabOneAim;
    public GameObject prefabBossAim;


    public CandyLabel labelPendingTasks;
    public Transform pendingAimsCountWidget;

    bool is_bossmode;

    readonly List<ScoreAim> slots = new List<ScoreAim>();

    // bossmode staff
    public Transform bossGUI;
    public Transform bossAimsBackground;

    public CandyLabel bossPercentsLabel;
    public UIProgressBar bossProgress;
    public List<UI2DSprite> bossAims;

    int pending_aims;
    [System.NonSerialized]
    public ScorePanel parent;

    public void init(GameStatus newGameStatus, LevelInfo level_info, ScorePanel panel)
    {
        game_status = newGameStatus;
        tasks = newGameStatus.tasks;
        parent = panel;

        is_bossmode = tasks.multitask;

        pending_aims = tasks.pendingAims.Count;
        labelPendingTasks.text = pending_aims.ToString();

        // Null entries mean empty slots and let showAim and hideAim index by id.
        while (slots.Count < tasks.maxActive)
            slots.Add(null);

        
        // Any maxActive above two uses the Three layout.
        if (tasks.maxActive == 1)
        {
            ordersStateLayout.setState(OrdersQuantityMode.One);
        } else
        if (tasks.maxActive == 2)
        {
            ordersStateLayout.setState(OrdersQuantityMode.Two);
        } else
        {
            ordersStateLayout.setState(OrdersQuantityMode.Three);
        }
        


        // Boss mode replaces the orders layout chosen above with None. Four or more parts use
        // AimFour, and only the first aimParts.Count boss icons get sprites.
        if (is_bossmode)
        {
            ordersStateLayout.setState(OrdersQuantityMode.None);
            pendingAimsCountWidget.gameObject.SetActive(false);

            if (tasks.aimParts.Count == 1)
            {
                stateLayout.setState(BoosAimsMode.AimOne);
            } else if (tasks.aimParts.Count == 2)
            {
                stateLayout.setState(BoosAimsMode.AimTwo);
            } else if (tasks.aimParts.Count == 3)
            {
                stateLayout.setState(BoosAimsMode.AimThree);
            } else
            {
                stateLayout.setState(BoosAimsMode.AimFour);
            }

            for (int i = 0; i < bossAims.Count; i++)
            {
                UI2DSprite sprite = bossAims[i];

                if (i < tasks.aimParts.Count)
                {
                    sprite.sprite2D = GlobalIconStorage.Instance.aimIcons.getIcon(tasks.aimParts[i].getIconName());
                }

            }

        } else
        {
            bossGUI.gameObject.SetActive(false);
        }
    }

    public void hideAimsDownParts ()
    {
        ordersStateLayout.setState(OrdersQuantityMode.None); 
        // GetComponentsInChildren includes this object's own Transform, so the panel itself is
        // deactivated too.
        foreach (var child_tr in gameObject.transform.GetComponentsInChildren<Transform>())
        {
            child_tr.gameObject.SetActive(false);
        }
    }

    public void hideBossPanel ()
    {
        if (is_bossmode)
        {
            // Boss mode keeps its one aim in slot 0.
            hideAim(0);
            bossGUI.gameObject.SetActive(false);
        }
    }

    public void hidePandingPanel ()
    {
        pendingAimsCountWidget.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Fixed local offsets per layout: one slot at y -13; two at 114 and -106; three at 213, -13
    /// and -239. Ids past the last case reuse the lowest position.
    /// </summary>
    Vector2 getPosition (int id)
    {
        int count = tasks.maxActive;
        if (count == 1)
        {
            return new Vector2(0, -13);
        } else if (count == 2)
        {
            switch (id)
            {
                case 0:
                    return new Vector2(0, 114);
                default:
                    return new Vector2(0, -106);
            }
        } else 
        {
            switch (id)
            {
                case 0:
                    return new Vector2(0, 213);
                case 1:
                    return new Vector2(0, -13);
                default:
                    return new Vector2(0, -239);
            }
        }
    }

    public void setBossProgress(float percents)
    {
        // percents runs from 0 to 100; for example, 74.2 shows "75%" and sets the bar to 0.742.
        bossPercentsLabel.text = Mathf.Ceil(percents) + "%";
        bossProgress.value = percents / 100;
    }

    public void synchonizeAimScores()
    {
        // Boss mode is skipped because its slot tracks collected score, not remaining.
        if (!tasks.multitask)
        {
            foreach (var sl in slots)
            {
                if (sl != null)
                    sl.synchonizeAimScores();
            }
        }
    }

    public override Vector3 getScorePosition()
    {
        return parent.labelScore.transform.position;
    }

    public override Vector3 getAimPosition(int id)
    {
        // Every boss id maps to slot 0, and an empty slot falls back to the panel's own position.
        if (is_bossmode)
        {
            id = 0;
        }

        var scoreAim = slots[id];
        if (scoreAim != null)
        {
            return scoreAim.getAimPosition();
        } else
        {
            return transform.position;
        }
    }

    public override void showAim(int id, AimPart task)
    {
        // In boss mode only id 0 creates a slot; other ids are ignored here and in hideAim.
        if (is_bossmode && id > 0)
        {
            return;
        }

        var prefab = prefabOneAim;

        if (is_bossmode)
        {
            prefab = prefabBossAim;
        }

        var newAim = NGUITools.AddChild(aimPlace.gameObject, prefab);
        var script = newAim.GetComponent<ScoreAim>();

        slots[id] = script;

        var pos = getPosition(id);
        var tr = newAim.transform;
        // Only x and y are overwritten, so the prefab's z is kept.
        var trPos = tr.localPosition;
        trPos.x = pos.x;
        trPos.y = pos.y;
        tr.localPosition = trPos;

        if (is_bossmode)
        {
            // The task gets the level's helper texture id, which ScoreAim.init uses for the hero
            // icon and clips.
            task.helperTextureId = this.tasks.helperTextureId;
        }

        script.init(task, game_status, is_bossmode, this);

        if (!is_bossmode)
        {
            // The pending counter drops once for each normal aim shown.
            pending_aims--;
            labelPendingTasks.text = pending_aims.ToString();
        }
    }

    public override void hideAim (int id)
    {
        if (is_bossmode && id > 0)
        {
            return;
        }

        ScoreAim aim = slots[id];
        // The slot is emptied before hide, so the id is free for a new aim while the old one
        // animates out.
        slots[id] = null;
        if (aim != null)
        {
            aim.hide();
        }
    }
}
