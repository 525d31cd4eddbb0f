/*
 * The grow-up event: started (GrowUpEventStartAction) at the player's next level, it runs
 * EVENT_DURATION; each main level won since the start grows the plant one stage and the stages in
 * giftsBarLevels give a gift (GrowUpEventGiftAction) on the win screen. A new event may start
 * PAUSE_BETWEEN_EVENTS after the last one ended.
 */
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Economics.Boosters;
using Sources.Economics.GrowUpEvent.PendingActions;
using Sources.Economics.Transactions;

namespace Sources.Economics.GrowUpEvent
{
    public class GrowUpEventManager : EconomyManager<GrowUpEventManager>
    {
        public static readonly long EVENT_DURATION = TimeUtilsMS.daysToMs(3);
        public static readonly long PAUSE_BETWEEN_EVENTS = TimeUtilsMS.daysToMs(4);

        public readonly List<int> giftsBarLevels = new List<int> { 4, 8, 12 };

        private static readonly long HOUR = TimeUtilsMS.hoursToMs(1);

        private readonly List<BonusGift> _gifts = new List<BonusGift>
        {
            new BonusGift { unlimitedLivesTime = HOUR / 2 },
            new BonusGift { unlimitedLivesTime = HOUR, boosters = { { Booster.Bomb, 1 }, { Booster.Stripes, 1 }, { Booster.Start_Moves5, 1 } } },
            new BonusGift { unlimitedLivesTime = 2 * HOUR, boosters = { { Booster.Start_BombStripe, 2 }, { Booster.Start_Super, 2 }, { Booster.Bomb, 2 } } }
        };

        public long growUpEventEnd
        {
            get { return player.growUpEventStart + EVENT_DURATION; }
        }

        // The player's next level when the event started.
        public int nextLevelGrowUpEventStart
        {
            get { return player.growUpEventLevel; }
        }

        private int levelsPassed
        {
            get { return LevelManager.Instance.playerNextLevel - player.growUpEventLevel; }
        }

        public bool isGrowUpEventNow()
        {
            long now = TimeUtilsMS.Now;
            return player.growUpEventStart > 0 && player.growUpEventStart <= now && now < growUpEventEnd;
        }

        public bool canStartGrowUpEvent()
        {
            return !isGrowUpEventNow() && LevelManager.Instance.playerNextLevel >= GameStory.GROW_UP_EVENT_MIN_NEXT_LEVEL &&
                   (player.growUpEventStart == 0 || TimeUtilsMS.Now >= growUpEventEnd + PAUSE_BETWEEN_EVENTS);
        }

        public void startGrowUpEvent()
        {
            ApiPendingActions.Instance.addAction(new GrowUpEventStartAction { growUpEventLevel = LevelManager.Instance.playerNextLevel });
        }

        public bool hasBeenGiftReceived(int giftLevel)
        {
            return player.growUpEventGiftLevel > 0 && player.growUpEventGiftLevel >= player.growUpEventLevel + giftLevel;
        }

        // After a won level: its stage carries a gift not taken yet.
        public bool isGiftTime()
        {
            return getGiftNumber() >= 0;
        }

        // The index in giftsBarLevels of the gift due now, or -1.
        public int getGiftNumber()
        {
            int index = giftsBarLevels.IndexOf(levelsPassed);
            return isGrowUpEventNow() && index >= 0 && !hasBeenGiftReceived(levelsPassed) ? index : -1;
        }

        public int getGiftLevel()
        {
            int number = getGiftNumber();
            return number >= 0 ? giftsBarLevels[number] : -1;
        }

        public BonusGift getGrowUpEventGift(int giftNumber)
        {
            return giftNumber >= 0 && giftNumber < _gifts.Count ? _gifts[giftNumber] : null;
        }

        public void scoreUpGrowUpEventGift(BonusGift gift, int giftLevel)
        {
            if (giftLevel >= 0 && !hasBeenGiftReceived(giftLevel))
                ApiPendingActions.Instance.addAction(new GrowUpEventGiftAction { gift = gift, giftLevel = giftLevel });
        }
    }
}
