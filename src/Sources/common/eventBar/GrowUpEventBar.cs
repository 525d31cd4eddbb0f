/*
 * Drives a timed event's progress bar. init reads the gift levels and start level from
 * GrowUpEventManager, places the bar, plant stage and gift states, and starts the countdown.
 * update then moves the bar one step and swaps the plant stage mid-fade. launchGiftAnimation flies
 * a copy of the current gift to a target and plays its clip there. All tweens share one lazily
 * added UTweenManager, and init must run first because every later step uses the values it stores.
 */
using DragonBones.Unity;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Sales.UI;
using Sources.Economics.GrowUpEvent;
using Sources.common.animation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sources.common.eventBar
{
    public class GrowUpEventBar : MonoBehaviour
    {
        public UIProgressBar progressRunner;
        public UTweenable progressRunnerNode;
        public UTweenable barNode;
        public StateLayout plantLevelStateLayout;
        public UTweenable plantHolderNode;

        /// <summary>
        /// Members run from PlantLevel0 to PlantLevel12, which is why barLevel and the next step's
        /// level are clamped into 0..12 before casting to this enum.
        /// </summary>
        [StateLayoutEnum]
        public enum PlantLevelState
        {
            PlantLevel0,
            PlantLevel1,
            PlantLevel2,
            PlantLevel3,
            PlantLevel4,
            PlantLevel5,
            PlantLevel6,
            PlantLevel7,
            PlantLevel8,
            PlantLevel9,
            PlantLevel10,
            PlantLevel11,
            PlantLevel12
        }

        /// <summary>
        /// Indexed by gift number, in step with gifts; the first clip's length alone sets
        /// GiftAnimationDuration.
        /// </summary>
        public List<DragonBonesClip> giftsAnimations;
        public List<GrowUpEventGift> gifts;

        public BackwardTimer backwardTimer;

        /// <summary>
        /// Last entry of the manager's gift levels, used as the bar's full scale; the fill is a
        /// level divided by this.
        /// </summary>
        private int maxDivisionNumber; 
        private int barLevel;
        /// <summary>
        /// One step past the raw relative level, set before clamping; update animates both the bar
        /// and the plant to this level.
        /// </summary>
        private int barLevelToUpdate;

        private UTweenManager _tween;

        public SignalVoid signalNearlyEndAnimation = new SignalVoid();
        public SignalVoid signalEndAnimation = new SignalVoid();
    

    /// <summary>
    /// Adds a UTweenManager to this GameObject on first use, or reuses one already there, so all
    /// animations here share one manager.
    /// </summary>
    private UTweenManager tween 
        {
            get 
            {
                if (_tween == null) 
                {
                    _tween = NGUITools.AddMissingComponent<UTweenManager>(this.gameObject);
                }
                return _tween;
            }
        }
    

    private const float HIDE_DURATION = 0.1f;
    /// <summary>
    /// hideStarted and showStarted are never cleared in this class, so each fade runs at most once
    /// per instance.
    /// </summary>
    private bool hideStarted = false;

    private const float SHOW_DURATION = 0.5f;
    private bool showStarted = false;

    private const float UPDATE_PROGRESS_BAR_DURATION = 1f;
    private const float DIVISION_NUMBER_TO_MOVE_UP = 0.5f;
    /// <summary>
    /// Overshoot added to the target fill: with a last gift level of 10 it is 0.5 / 10 = 0.05, half
    /// of one level.
    /// </summary>
    private float animationDelta;

    private const float ANIMAL_HOLDER_FADE_IN_DURATION = 0.5f;
    private const float ANIMAL_HOLDER_SHOW_UP_DURATION = 0.5f;

    public void init(int level, int someGiftNumber = -1)
    {
        this.giftNumber = someGiftNumber;
        var gifts = GrowUpEventManager.Instance.giftsBarLevels;
        maxDivisionNumber = gifts[gifts.Count - 1];

        animationDelta = DIVISION_NUMBER_TO_MOVE_UP / maxDivisionNumber;

        var eventStart = GrowUpEventManager.Instance.nextLevelGrowUpEventStart;

        // Level is relative to the event start: level 15 with a start of 10 gives barLevel 5 and
        // barLevelToUpdate 6.
        barLevel = level - eventStart;
        barLevelToUpdate = barLevel + 1;

        if (barLevel < 0)
        {
            barLevel = 0;
        }

        if (barLevel > 12)
        {
            barLevel = 12;
        }

        initDesign();

        plantLevelStateLayout.setState((PlantLevelState)barLevel);

        backwardTimer.startTimer(GrowUpEventManager.Instance.growUpEventEnd);
    }

    public float GiftAnimationDuration {
        get {
                var duration = giftsAnimations[0].getDuration();

                return duration;
            }
    }

    /// <summary>
    /// Sets the fill to barLevel / maxDivisionNumber. A slot is marked Received only when the bar
    /// has reached its level and the manager reports it as received; otherwise it is ToReceive.
    /// Expects this.gifts to hold a slot for each manager gift level.
    /// </summary>
    private void initDesign() 
    {
        var gifts = GrowUpEventManager.Instance.giftsBarLevels;

        progressRunner.value = (float)barLevel / (float)maxDivisionNumber;

        for (int i = 0; i < gifts.Count; i++)
        {
            int giftsLevel = gifts[i];
            bool giftReceived = GrowUpEventManager.Instance.hasBeenGiftReceived(giftsLevel);

            if (barLevel >= giftsLevel && giftReceived)
            {
                this.gifts[i].eventGiftStateLayout.setState(GrowUpEventGift.EventGiftState.Received);
            }
            else
            {
                this.gifts[i].eventGiftStateLayout.setState(GrowUpEventGift.EventGiftState.ToReceive);
            }
        }
    }

    /// <summary>
    /// Both steps target barLevelToUpdate, so calling this again repeats the same step rather than
    /// advancing further.
    /// </summary>
    public void update(float barDuration = UPDATE_PROGRESS_BAR_DURATION)
    {
        updateProgressBar(barDuration);
        animateAnimalChange();
    }

    private void updateProgressBar(float duration)
    {
        // With barLevelToUpdate 6 and a scale of 10, currentValue is 0.6 and startPosition is
        // 0.65. The bar eases out past the target for 70% of the duration, then eases back to 0.6
        // in the remaining 30% (0.7 s and 0.3 s at the default 1 s).
        float currentValue = (float)barLevelToUpdate / maxDivisionNumber;
        float startPosition = currentValue + animationDelta;

        const float coefficientFirstMovement = 0.7f;
        const float coefficientSecondMovement = 0.3f;
        AnimationCurve firstEasingMode = Easing.EaseOut;
        AnimationCurve secondEasingMode = Easing.EaseIn;

        tween.runAction(progressRunnerNode, UTweenAction.Ease(firstEasingMode,
            UTweenAction.ProgressTo(duration * coefficientFirstMovement, startPosition)
            .then(UTweenAction.Ease(secondEasingMode, UTweenAction.ProgressTo(duration * coefficientSecondMovement, currentValue)))));
    }

    /// <summary>
    /// Fades the plant out, swaps the stage while it is invisible, then fades back in, so the swap
    /// itself is never seen.
    /// </summary>
    private void animateAnimalChange() 
    {
        tween.runAction(plantHolderNode,
            UTweenAction.FadeToWidget(ANIMAL_HOLDER_FADE_IN_DURATION, 0).then(
                UTweenAction.CallFunc(() =>
                {
                    plantLevelStateLayout.setState((PlantLevelState)Mathf.Clamp(barLevelToUpdate, 0, 12));
                })
            ).then(UTweenAction.FadeToWidget(ANIMAL_HOLDER_SHOW_UP_DURATION, 1)));
    }

    public void show(float duration = SHOW_DURATION)
    {
        if (!showStarted)
        {
            tween.runAction(barNode, UTweenAction.FadeToWidget(duration, 1));
            showStarted = true;
        }
    }

    public void hide(float duration = HIDE_DURATION)
    {
        if (!hideStarted)
        {
            tween.runAction(barNode, UTweenAction.FadeToWidget(duration, 0));
            hideStarted = true;
        }
    }

    IEnumerator invokeNearlyEndAnimationSignal(float duration)
    {
        yield return new WaitForSeconds(duration * 0.8f);
        signalNearlyEndAnimation.Invoke();
    }

    IEnumerator invokeEndSignal(float duration)
    {
        yield return new WaitForSeconds(duration);
        signalEndAnimation.Invoke();
    }

    private int giftNumber;

    /// <summary>
    /// Does nothing unless init got a non-negative gift number. The clone is parented under
    /// giftParams.parent, moves along a curve to targetPos and scales; when the scale step ends,
    /// showAnimation plays the clip and destroys the clone. Meanwhile the original slot turns
    /// Received and pulses to 1.5 and back, over 0.4 s each way.
    /// </summary>
    public void launchGiftAnimation(GiftParams giftParams, float duration)
    {
        if (giftNumber >= 0)
        {
            DragonBonesClip resultClip = giftsAnimations[giftNumber];

            GrowUpEventGift cloneGift = Instantiate(gifts[giftNumber],
                gifts[giftNumber].transform.position,
                gifts[giftNumber].transform.rotation,
                giftParams.parent.transform);

            UTweenable giftCloneTween = cloneGift.gameObject.GetComponent<UTweenable>();

            StartCoroutine(invokeNearlyEndAnimationSignal(duration));

            // With a duration of 1 s and a 2 s clip, the near-end signal fires at 0.8 s and the
            // end signal at 1 + 1.6 = 2.6 s.
            var animationDurationDelta = 0.8f * GiftAnimationDuration;
            float totalAnimationDuration = duration + animationDurationDelta;

            StartCoroutine(invokeEndSignal(totalAnimationDuration));

            tween.runAction(giftCloneTween, UTweenAction.MoveToBezier(duration, giftParams.maxPos, giftParams.targetPos));

            // Scale that makes the clone's widget width equal giftParams.size: a size of 100 over
            // a width of 50 gives 2.
            float normalizedSizeCoeff = (float)giftParams.size / cloneGift.GetComponent<UIWidget>().width;

            tween.runAction(giftCloneTween, UTweenAction.ScaleTo(duration, normalizedSizeCoeff).then(
                UTweenAction.CallFunc(() => {
                    showAnimation(resultClip, giftParams, cloneGift.gameObject);
                })
            ));

            gifts[giftNumber].eventGiftStateLayout.setState(GrowUpEventGift.EventGiftState.Received);

            UTweenable giftTween =  gifts[giftNumber].gameObject.GetComponent<UTweenable>();

            const float SCALE_UP_DURATION = 0.4f;

            tween.runAction(giftTween, UTweenAction.Ease(Easing.EaseOut, 
                UTweenAction.ScaleTo(SCALE_UP_DURATION, 1.5f)
            .then(UTweenAction.Ease(Easing.EaseOut, UTweenAction.ScaleTo(SCALE_UP_DURATION, 1f)))));

        }
    }

    private void showAnimation(DragonBonesClip resultClip, GiftParams giftParams, GameObject cloneGift)
    {
 
            TableObject giftAnimationObject = AnimationUtils.createAnimationObjectOptimized(resultClip, giftParams.parent,
            giftParams.prefabTableSprite, giftParams.giftDepth);

            AnimationUtils.playAnimation(giftAnimationObject.sprite, giftParams.targetPos, giftParams.size, giftParams.size, false, resultClip);

            Destroy(cloneGift);
    }

        /// <summary>
        /// Placement data for one gift flight: maxPos and targetPos feed the curve, while parent,
        /// prefabTableSprite, giftDepth and size shape the final clip.
        /// </summary>
        public class GiftParams
        {
            public GameObject parent;
            public GameObject prefabTableSprite;
            public int giftDepth;
            public Vector2 targetPos;
            public int size;
            public Vector2 maxPos;
        }
    }
}
