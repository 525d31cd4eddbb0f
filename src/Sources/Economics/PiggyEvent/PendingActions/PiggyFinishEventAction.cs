/*
 * Pending action that finishes the piggy event: the coin amount round-trips through JSON, and
 * applying it empties the piggy coins, marks the event finished, uses one piggy pass and credits
 * the coins.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Coins.PendingActions;

namespace Sources.Economics.PiggyEvent.PendingActions
{
	public class PiggyFinishEventAction : PendingAction
	{
		public PiggyFinishEventAction() : base(PendingActionType.PiggyFinishEvent)
		{}

		public int coins;

		protected override JSONObject getActionParams()
		{
			JSONObject obj = new JSONObject();
			obj.set("coins", coins);
			return obj;
		}

		protected override void readActionParams(JSONObject obj)
		{
			coins = obj.getInt("coins");
		}

		public override void updatePlayer(Player player)
		{
			player.piggyCoins = 0;
			player.piggyFinished = true;
			player.piggyPass--;
			// The clamp keeps a player at 0 passes from going to -1.
			if(player.piggyPass < 0) {
				player.piggyPass = 0;
			}
			CoinsPendingActionUtils.addCoins(player, coins);
		}
	}
}
