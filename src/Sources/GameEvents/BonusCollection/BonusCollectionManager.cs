/*
 * The bonus-collection event: the server announces it (BackendEventsManager, type
 * bonus-collection-2, with its levels, prizes and lives refill price/time); the player starts it,
 * plays its 8 bonus levels with the event's own 3 lives and opens a gift at each level of
 * BONUS_GIFTS_LEVELS. All changes go through the BonusCollection* pending actions; lost lives come
 * back refillDuration after the last loss, or at once for coins.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Transactions;
using Sources.GameEvents.BackendEvents;
using Sources.GameEvents.BonusCollection.Entities;
using Sources.GameEvents.BonusCollection.PendingActions;
using Sources.scenes;

namespace Sources.GameEvents.BonusCollection
{
    public class BonusCollectionManager : Economics.EconomyManager<BonusCollectionManager>
    {
        public const int BONUS_COLLECTION_GIFTS = 3;
        public static readonly int[] BONUS_GIFTS_LEVELS = { 3, 6, 8 };
        private const int DEFAULT_REFILL_PRICE = 30;
        private static readonly long DEFAULT_REFILL_DURATION = TimeUtilsMS.hoursToMs(1);
        private const string STORAGE_LAST_PASSED = "bonusCollection.lastPassedLevel.";

        public readonly SignalInt signalOnLivesUpdated = new SignalInt();
        private int _lastLives = -1;

        private BackendEventData activeEvent
        {
            get { return BackendEventsManager.Instance.getActiveEvent(BackendEventsTypes.BonusCollection); }
        }

        private BonusCollectionEventData eventData
        {
            get { return activeEvent?.extractData<BonusCollectionEventData>() ?? new BonusCollectionEventData(); }
        }

        public PlayerBonusCollection getBonusCollection()
        {
            return player.bonusCollection;
        }

        public bool isEventActive()
        {
            BackendEventData e = activeEvent;
            return e != null && player.bonusCollection.eventId == e.id;
        }

        public bool canStartEvent()
        {
            BackendEventData e = activeEvent;
            return e != null && player.bonusCollection.eventId != e.id && LevelManager.Instance.playerNextLevel >= GameStory.BONUS_COLLECTION_EVENT_MIN_LEVEL;
        }

        public void startEvent()
        {
            if (canStartEvent())
                ApiPendingActions.Instance.addAction(new BonusCollectionStart { eventId = activeEvent.id });
        }

        public long getEndTime()
        {
            return BackendEventData.getEndTime(activeEvent);
        }

        public void openBonusCollectionScene(BonusCollectionScene.Params args)
        {
            LoadingScene.executeLoadingTaskInteractive(BonusCollectionScene.getLoadingTask(args));
        }

        // The bonus level to play next (1..8; 9 when all are passed).
        public int getNextLevelId()
        {
            return player.bonusCollection.levels + 1;
        }

        // The main level a bonus level replays: from the event's list, else every fifth level.
        public int getLevelId(int bonusLevelId)
        {
            var levels = eventData.levels;
            return bonusLevelId >= 1 && bonusLevelId <= levels.Count ? levels[bonusLevelId - 1] : bonusLevelId * 5;
        }

        // The last level the scene has shown as passed (for its walk animation).
        public int getLastPassedLevelId()
        {
            return KeyValue.readInt(STORAGE_LAST_PASSED + player.bonusCollection.eventId);
        }

        public void saveLastPassedLevelId(int levelId)
        {
            KeyValue.writeInt(STORAGE_LAST_PASSED + player.bonusCollection.eventId, levelId);
        }

        public int getCurrentGiftId()
        {
            return player.bonusCollection.gifts;
        }

        // The next gift (1-based) whose level is reached and which is not opened, or 0.
        public int getNextAvailableGiftId()
        {
            int giftId = player.bonusCollection.gifts + 1;
            return giftId <= BONUS_COLLECTION_GIFTS && player.bonusCollection.levels >= BONUS_GIFTS_LEVELS[giftId - 1] ? giftId : 0;
        }

        public BonusGift getGiftInfo(int giftId)
        {
            var prizes = eventData.prizes;
            if (giftId >= 1 && giftId <= prizes.Count)
                return prizes[giftId - 1];
            return new BonusGift { coins = 50 * giftId, unlimitedLivesTime = TimeUtilsMS.hoursToMs(giftId) };
        }

        public void useGift(int giftId)
        {
            if (isEventActive() && giftId == getNextAvailableGiftId())
                ApiPendingActions.Instance.addAction(new BonusCollectionOpenGift { eventId = player.bonusCollection.eventId, giftId = giftId, gift = getGiftInfo(giftId) });
        }

        // A bonus level ended: record it and go back to the event's map.
        public void endBonusCollectionLevel(bool win, int score)
        {
            int eventId = player.bonusCollection.eventId;
            if (win)
                ApiPendingActions.Instance.addAction(new BonusCollectionLevelWin { eventId = eventId, scoreData = new ScoreData { level = getNextLevelId(), score = score } });
            else
                ApiPendingActions.Instance.addAction(new BonusCollectionLevelLose { eventId = eventId });
            openBonusCollectionScene(new BonusCollectionScene.Params { openNextScene = !win && hasEnoughLives() });
        }

        public int getRemainingLives()
        {
            return player.bonusCollection.lives;
        }

        public bool hasEnoughLives()
        {
            refillIfCan();
            return getRemainingLives() > 0;
        }

        public int getRefillPrice()
        {
            int price = eventData.refillPrice;
            return price > 0 ? price : DEFAULT_REFILL_PRICE;
        }

        private long refillDuration
        {
            get
            {
                long duration = eventData.refillDuration;
                return duration > 0 ? duration : DEFAULT_REFILL_DURATION;
            }
        }

        public long getRefillRemainingTime()
        {
            return System.Math.Max(0, player.bonusCollection.lastLose + refillDuration - TimeUtilsMS.Now);
        }

        // Out of lives: a refill (for coins, or free when its time has come) is what is left.
        public bool isRefillAvailable()
        {
            return isEventActive() && getRemainingLives() <= 0;
        }

        public bool refillIfCan()
        {
            if (!isRefillAvailable() || getRefillRemainingTime() > 0)
                return false;
            ApiPendingActions.Instance.addAction(new BonusCollectionLivesRefill { eventId = player.bonusCollection.eventId });
            return true;
        }

        // Paid with coins (the caller made sure there are enough).
        public void refillForCoins()
        {
            if (isEventActive())
                ApiPendingActions.Instance.addAction(new BonusCollectionLivesRefill { eventId = player.bonusCollection.eventId, coins = getRefillPrice() });
        }

        protected override void onPlayerUpdated(Player p)
        {
            if (p.bonusCollection.lives != _lastLives)
                signalOnLivesUpdated.Invoke(_lastLives = p.bonusCollection.lives);
        }
    }
}
