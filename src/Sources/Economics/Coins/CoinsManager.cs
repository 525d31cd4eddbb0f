/*
 * The player's coins, read from the current player; signalOnCoinsUpdated tells each change.
 */
namespace Sources.Economics.Coins
{
    public class CoinsManager : EconomyManager<CoinsManager>
    {
        public readonly SignalInt signalOnCoinsUpdated = new SignalInt();
        private int _last = -1;

        public int coinsQuantity
        {
            get { return player.coins; }
        }

        protected override void onPlayerUpdated(Player p)
        {
            if (p.coins != _last)
                signalOnCoinsUpdated.Invoke(_last = p.coins);
        }
    }
}
