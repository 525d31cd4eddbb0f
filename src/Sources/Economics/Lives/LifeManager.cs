/*
 * The main-game lives. They are kept on this device (no pending action carries them): up to
 * MAX_LIVES, one more every REFILL_TIME while not full. Unlimited lives come from the player
 * (ulives start + duration) and make starting a level free. Each second the quantity and the time
 * to the next life (or to the end of unlimited lives) are signalled. Lives below the maximum plan
 * the full-lives push for the time they are full again; full lives cancel it.
 */
using Sources.Economics.Transactions;
using Sources.Managers.PushNotifications;
using Sources.Platform.Pushes;
using UnityEngine.Events;

namespace Sources.Economics.Lives
{
    public class SignalLong : UnityEvent<long>
    {
    }

    public class LifeManager : EconomyManager<LifeManager>
    {
        public const int MAX_LIVES = 5;
        public static readonly long REFILL_TIME = 30 * 60 * 1000L;
        private const string STORAGE_LIVES = "lives.quantity";
        private const string STORAGE_REFILL_START = "lives.refillStart";

        public readonly SignalInt signalOnLifeQuantityChanged = new SignalInt();
        public readonly SignalLong signalOnTimeToNextChanged = new SignalLong();

        private int _lives = MAX_LIVES;
        private long _refillStart;
        private int _lastSent = -1;
        private long _unlimitedEnd;

        public override void init()
        {
            _lives = KeyValue.readInt(STORAGE_LIVES, MAX_LIVES);
            _refillStart = KeyValue.readLong(STORAGE_REFILL_START);
            base.init();
        }

        public InnerProduct refillLivesProduct
        {
            get { return ProductId_Inner.RefillLivesFull; }
        }

        public int lifeQuantity
        {
            get
            {
                refill();
                return _lives;
            }
        }

        public long timeToNext
        {
            get
            {
                if (isUnlimitedLives())
                    return player.unlimitedLifesStartTime + player.unlimitedLifesDuration - TimeUtilsMS.Now;
                if (isFullLife())
                    return 0;
                return _refillStart + REFILL_TIME - TimeUtilsMS.Now;
            }
        }

        public bool isUnlimitedLives()
        {
            long now = TimeUtilsMS.Now;
            return player.unlimitedLifesDuration > 0 && player.unlimitedLifesStartTime <= now &&
                   now < player.unlimitedLifesStartTime + player.unlimitedLifesDuration;
        }

        public bool isFullLife()
        {
            return lifeQuantity >= MAX_LIVES;
        }

        public bool canStartLevel()
        {
            return isUnlimitedLives() || lifeQuantity > 0;
        }

        // Takes a life to start a level; with unlimited lives nothing is taken.
        public bool useLife()
        {
            if (isUnlimitedLives())
                return true;
            if (lifeQuantity <= 0)
                return false;
            changeLives(-1);
            return true;
        }

        // Gives back the life taken at the start (a won level, a rewarded video).
        public void returnLife()
        {
            if (!isUnlimitedLives())
                changeLives(1);
        }

        public void makeLivesFull()
        {
            changeLives(MAX_LIVES);
        }

        private void changeLives(int delta)
        {
            refill();
            int before = _lives;
            _lives = System.Math.Min(MAX_LIVES, System.Math.Max(0, _lives + delta));
            if (_lives >= MAX_LIVES)
                _refillStart = 0;
            else if (_refillStart == 0)
                _refillStart = TimeUtilsMS.Now;
            save();
            if (_lives < MAX_LIVES)
                PushNotificationsManager.scheduleFullLivesNotification(new PushInfo.PushInfoParams { interval = _refillStart + (MAX_LIVES - _lives) * REFILL_TIME - TimeUtilsMS.Now });
            else if (before < MAX_LIVES)
                PushNotificationsManager.cancelNotification(NotificationsInfoHolder.PUSH_ID_FULL_LIVES);
            tick();
        }

        private void refill()
        {
            if (_lives >= MAX_LIVES)
            {
                _refillStart = 0;
                return;
            }
            long now = TimeUtilsMS.Now;
            if (_refillStart == 0 || _refillStart > now)
                _refillStart = now;
            long gained = (now - _refillStart) / REFILL_TIME;
            if (gained <= 0)
                return;
            _lives = (int)System.Math.Min(MAX_LIVES, _lives + gained);
            _refillStart = _lives >= MAX_LIVES ? 0 : _refillStart + gained * REFILL_TIME;
            save();
        }

        private void save()
        {
            KeyValue.writeInt(STORAGE_LIVES, _lives);
            KeyValue.writeLong(STORAGE_REFILL_START, _refillStart);
        }

        // Newly started (or lengthened) unlimited lives plan their push UNLIM_LIVES_REMAIN_PUSH before they end.
        protected override void onPlayerUpdated(Player p)
        {
            long end = p.unlimitedLifesStartTime + p.unlimitedLifesDuration;
            if (end != _unlimitedEnd && (_unlimitedEnd = end) - TimeUtilsMS.Now > NotificationsInfoHolder.UNLIM_LIVES_REMAIN_CANCEL)
                PushNotificationsManager.scheduleUnlimitedLivesNotification(new PushInfo.PushInfoParams { interval = end - TimeUtilsMS.Now - NotificationsInfoHolder.UNLIM_LIVES_REMAIN_PUSH });
            tick();
        }

        protected override void tick()
        {
            int lives = lifeQuantity;
            if (lives != _lastSent)
                signalOnLifeQuantityChanged.Invoke(_lastSent = lives);
            signalOnTimeToNextChanged.Invoke(timeToNext);
        }
    }
}
