/*
 * Offers to finish a running task for coins while showing its title, hero picture and a countdown.
 * init fills the view from the TimerInfo and wires the timer and the button. When the countdown
 * ends, the popup asks TaskManager to resume the task's animation and closes. A speed-up click
 * asks TaskManager to finish the task and closes the popup only if that succeeds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Sources.World.Tasks;
using Sources.World.Map.Config;
using Sources.World.Map.Viewer.UI;

public class SpeedUpPopUp : PopUp
{
    public class Params
    {
        public TimerInfo timerInfo = null;
    }

    [NonSerialized]
    [Header("PurchasePopUp config")]
    public SignalVoid signalSpeedUpClick = new SignalVoid();

    public List<Sprite> taskAllHeroes = new List<Sprite>();
    public CandyButton speedUpButton;

    public CandyLabel taskLabel;
    public TextTimer timerLabel;
    public UI2DSprite taskHeroSprite;

    private Params args;

    private void init(Params my_params)
    {
        args = my_params;

        title = Translation._("Speed Up");
        // The task title is used as a translation key.
        taskLabel.text = Translation._(my_params.timerInfo.task.title);

        timerLabel.signalTimeIsUp.AddListener(onTimeIsUp);
        timerLabel.setTimeEnd(my_params.timerInfo.finishedAtTime);

        taskHeroSprite.sprite2D = MapConfig.Instance.tasks.getValue(my_params.timerInfo.task.timerHeroIcon);
        speedUpButton.setCoinsQuantity(my_params.timerInfo.coinsToFinish);
        speedUpButton.signalOnClick.AddListener(onSpeedButtonClick);
    }

    private void onTimeIsUp()
    {
        // Skipped if the popup is already hiding, so this handler resumes the task animation at
        // most once.
        if (!hideStarted)
        {
            TaskManager.Instance.continueTaskAnimation(args.timerInfo.task, (success) =>
            {
                Debug.Log("Task auto competition result" + success);
            });
            hide();
        }
    }

    private void onSpeedButtonClick()
    {
        TaskManager.Instance.speedUpTask(args.timerInfo.task, args.timerInfo, (success) =>
        {
            // On failure the popup stays open.
            if (success)
            {
                hide();
            }
        });
    }

    public static void createPopUp(GameScene parent, Params my_params, PopUp.Callback<SpeedUpPopUp> callback)
    {
        PopUp.openPopUp<SpeedUpPopUp>(parent, "SpeedUpPopUp", (popup) =>
        {
            popup.init(my_params);
            // Called without a null check, so a callback is required.
            callback(popup);
        });
    }
}
