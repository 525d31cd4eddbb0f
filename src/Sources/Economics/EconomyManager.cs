/*
 * Base of the economy singletons: one Instance per login (relogin drops it), and init hooks the
 * manager to Api's player updates and to the once-a-second tick, so that its signals follow the
 * current player and the clock.
 */
namespace Sources.Economics
{
    public abstract class EconomyManager<T> where T : EconomyManager<T>, new()
    {
        private static T _instance;

        public static T Instance
        {
            get { return _instance ??= new T(); }
        }

        public static void relogin()
        {
            if (_instance != null)
            {
                Api.Instance.signalPlayerUpdated.RemoveListener(_instance.onPlayerUpdated);
                EachSecond.Instance.signalEachSecond.RemoveListener(_instance.tick);
            }
            _instance = null;
        }

        protected static Player player
        {
            get { return Api.Instance.currentPlayer; }
        }

        public virtual void init()
        {
            Api.Instance.signalPlayerUpdated.RemoveListener(onPlayerUpdated);
            Api.Instance.signalPlayerUpdated.AddListener(onPlayerUpdated);
            EachSecond.Instance.signalEachSecond.RemoveListener(tick);
            EachSecond.Instance.signalEachSecond.AddListener(tick);
            onPlayerUpdated(player);
        }

        protected virtual void tick()
        {
        }

        protected virtual void onPlayerUpdated(Player p)
        {
        }
    }
}
