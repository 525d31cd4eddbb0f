/*
 * The player's crystals, read from the current player; signalOnCrystalsUpdated tells each change.
 * getCrystalsQuantityByTime prices a speed-up from the rules' crystalsPrices: the first tier
 * (ascending, times in ms) that covers the time, else the last tier plus additionalHour for each
 * started hour beyond it.
 */
using Sources.Builder;

namespace Sources.Economics.Crystals
{
    public class CrystalsManager : EconomyManager<CrystalsManager>
    {
        public readonly SignalInt signalOnCrystalsUpdated = new SignalInt();
        private int _last = -1;

        public int crystalsQuantity
        {
            get { return player.crystals; }
        }

        protected override void onPlayerUpdated(Player p)
        {
            if (p.crystals != _last)
                signalOnCrystalsUpdated.Invoke(_last = p.crystals);
        }

        public int getCrystalsQuantityByTime(long ms)
        {
            var list = RulesManager.Instance.rules?.crystalsPrices;
            if (ms <= 0 || list == null || list.prices.Count == 0)
                return 0;
            var last = list.prices[0];
            foreach (var tier in list.prices)
            {
                if (ms <= tier.time)
                    return tier.price;
                last = tier;
            }
            long hour = TimeUtilsMS.hoursToMs(1);
            return last.price + (int)((ms - last.time + hour - 1) / hour) * list.additionalHour;
        }
    }
}
