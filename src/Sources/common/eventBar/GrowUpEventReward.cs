/*
 * Shows one event gift's reward. init looks up the gift by number, picks a layout for unlimited
 * lives alone or lives plus boosters, fills the booster buttons, and reports the gift to
 * GrowUpEventManager. When the gift has boosters, each one is first hidden and shrunk, then popped
 * in one after another by a coroutine.
 */
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Boosters.UI;
using Sources.Economics.Transactions;
using Sources.Economics.GrowUpEvent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sources.common.eventBar
{
    public class GrowUpEventReward : MonoBehaviour
    {
        [StateLayoutEnum]
        public enum EventRewardModeState
        {
            UnlimLives = 1,
            UnlimLivesAndBoosters = 2
        }

        public StateLayout eventRewardModeStateLayout;
        public CandyLabel unlimitedLivesLabel;

        public List<Transform> boosters;

        private const float PAUSE_BETWEEN_BOOSTERS_ANIMATION = 0.15f;
        private const float BOOSTER_SCALE_DURATION = 0.2f;

        private UTweenManager _tween;

        private EventRewardModeState currentState;

        private int giftNumber;
        private BonusGift gift;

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

        public void init(int someGiftNumber, int giftLevel)
        {
            giftNumber = someGiftNumber;

            gift = GrowUpEventManager.Instance.getGrowUpEventGift(giftNumber);

            // The gift is scored only after the design is built; when no gift matches the number,
            // scoring is skipped and an error is logged instead.
            if (gift != null)
            {
                initDesign();
                GrowUpEventManager.Instance.scoreUpGrowUpEventGift(gift, giftLevel);
            }
            else
            {
                Debug.LogError("No gift for number: " + giftNumber);
            }
        }

        private void initDesign()
        { 
            if (gift.boosters.Count > 0)
            {
                currentState = EventRewardModeState.UnlimLivesAndBoosters;
            }
            else
            {
                currentState = EventRewardModeState.UnlimLives;
            }

            eventRewardModeStateLayout.setState(currentState);

            if (currentState == EventRewardModeState.UnlimLivesAndBoosters)
            {
                prepareBoostersForAnimation();
                initBoosters();

                StartCoroutine(launchBoostersAnimations());
            }

            unlimitedLivesLabel.text = TimeFormatMS.formatTimeSingleComponent(gift.unlimitedLivesTime);
        }

        /// <summary>
        /// Pairs the dictionary's Keys and Values by index, which works because both enumerate in
        /// the same order. Button slots beyond the gift's booster count are left unfilled.
        /// </summary>
        private void initBoosters()
        { 
            List<Sources.Economics.Boosters.Booster> boosters = new List<Sources.Economics.Boosters.Booster>(gift.boosters.Keys);
            List<int> boosterQuantities = new List<int>(gift.boosters.Values);

            for (int i = 0; i < this.boosters.Count && i < boosters.Count; i++)
            {
                BoosterButton boosterButton = this.boosters[i].gameObject.GetComponent<BoosterButton>();
                boosterButton.booster = boosters[i];
                boosterButton.quantity = boosterQuantities[i];
            }
        }

        /// <summary>
        /// Deactivates each booster and sets its scale to 0.1 with a zero-length tween, so the
        /// coroutine has a small start to grow from.
        /// </summary>
        private void prepareBoostersForAnimation()
        {
            foreach (Transform booster in boosters)
            {
                booster.gameObject.SetActive(false);
                UTweenable boosterNode = booster.gameObject.GetComponent<UTweenable>();
                tween.runAction(boosterNode, UTweenAction.ScaleTo(0, 0.1f));
            }
        }

        /// <summary>
        /// Grows each filled booster to full size over 0.2 s, starting 0.15 s apart: three boosters
        /// begin at 0, 0.15 and 0.3 s.
        /// </summary>
        private IEnumerator launchBoostersAnimations()
        {
            foreach (Transform booster in boosters)
            {
                if (boosters.IndexOf(booster) >= gift.boosters.Count) yield break;
                booster.gameObject.SetActive(true);
                UTweenable boosterNode = booster.GetComponent<UTweenable>();
                tween.runAction(boosterNode, UTweenAction.ScaleTo(BOOSTER_SCALE_DURATION, 1));

                yield return new WaitForSeconds(PAUSE_BETWEEN_BOOSTERS_ANIMATION);
            }
        }
    }
}
