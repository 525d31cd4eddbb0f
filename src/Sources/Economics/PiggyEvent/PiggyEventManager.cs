/*
 * The piggy bank: once started (PiggyStartEventAction) it runs EVENT_DURATION and fills with
 * COINS_PER_LEVEL for each main level won (carried by the level's LevelPassedAction) up to
 * MAXIMUM_COINS. With ENOUGH_COINS it can be bought out (piggy_bank); the server then counts a
 * pass (piggyPass), and finishing (PiggyFinishEventAction) pays the saved coins.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.PiggyEvent.PendingActions;

namespace Sources.Economics.PiggyEvent
{
    public class PiggyEventManager : EconomyManager<PiggyEventManager>
    {
        public const int COINS_PER_LEVEL = 50;
        public const int ENOUGH_COINS = 300;
        public const int MAXIMUM_COINS = 900;
        public static readonly long EVENT_DURATION = TimeUtilsMS.daysToMs(3);
        public static readonly long PAUSE_BETWEEN_EVENTS = TimeUtilsMS.daysToMs(2);

        public readonly SignalInt signalOnPiggyCoinsUpdated = new SignalInt();
        public readonly SignalVoid signalOnPiggyEventFinished = new SignalVoid();

        private int _last = -1;
        private int _levelCoins;

        public int piggyCoins
        {
            get { return player.piggyCoins; }
        }

        public long piggyEventEnd
        {
            get { return player.piggyStart + EVENT_DURATION; }
        }

        public bool isPiggyEventActive()
        {
            return player.piggyStart > 0 && !player.piggyFinished && TimeUtilsMS.Now < piggyEventEnd;
        }

        public bool canStartPiggyEvent()
        {
            return !isPiggyEventActive() && !hasValidPendingReward() &&
                   LevelManager.Instance.playerNextLevel >= GameStory.PIGGY_EVENT_MIN_NEXT_LEVEL &&
                   (player.piggyStart == 0 || TimeUtilsMS.Now >= piggyEventEnd + PAUSE_BETWEEN_EVENTS);
        }

        public void startPiggyEvent()
        {
            ApiPendingActions.Instance.addAction(new PiggyStartEventAction());
        }

        // A bought-out bank whose coins are not paid yet.
        public bool hasValidPendingReward()
        {
            return player.piggyPass > 0 && !player.piggyFinished && player.piggyStart > 0;
        }

        public void finishPiggyEvent()
        {
            if (!hasValidPendingReward())
                return;
            ApiPendingActions.Instance.addAction(new PiggyFinishEventAction { coins = player.piggyCoins });
            signalOnPiggyEventFinished.Invoke();
        }

        public bool isEnoughCoinsAmount(int coins)
        {
            return coins >= ENOUGH_COINS;
        }

        public bool isMaximumCoinsAmount(int coins)
        {
            return coins >= MAXIMUM_COINS;
        }

        public bool hasEnoughPiggyCoins()
        {
            return isEnoughCoinsAmount(piggyCoins);
        }

        public bool hasMaximumPiggyCoins()
        {
            return isMaximumCoinsAmount(piggyCoins);
        }

        public float getPiggyEventProgress()
        {
            return System.Math.Min(1f, (float)piggyCoins / MAXIMUM_COINS);
        }

        // What the level now starting adds to the bank if won (none when the event is off or the bank full).
        public void onLevelStart()
        {
            _levelCoins = isPiggyEventActive() ? System.Math.Max(0, System.Math.Min(COINS_PER_LEVEL, MAXIMUM_COINS - piggyCoins)) : 0;
        }

        public int getGeneratedPiggyCoinsForLevel()
        {
            return _levelCoins;
        }

        protected override void onPlayerUpdated(Player p)
        {
            if (p.piggyCoins != _last)
                signalOnPiggyCoinsUpdated.Invoke(_last = p.piggyCoins);
        }
    }
}
