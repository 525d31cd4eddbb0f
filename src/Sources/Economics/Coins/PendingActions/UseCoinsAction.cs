/*
 * Records a coin spend as a pending action, stored as "coins" in its parameters. When replayed, it
 * takes that many coins from the player, flooring the balance at zero.
 */
using Sources.Backend.PendingActions;

namespace Sources.Economics.Coins.PendingActions
{
	public class UseCoinsAction : PendingAction
	{
		public int coins;

		public UseCoinsAction() : base(PendingActionType.UseCoins)
		{
		}

		protected override JSONObject getActionParams()
		{
			var obj = new JSONObject();
			obj.set("coins", coins);
			return obj;
		}

		protected override void readActionParams(JSONObject obj)
		{
			coins = obj.getInt("coins");
		}

		public override void updatePlayer(Player player)
		{
			CoinsPendingActionUtils.subtractCoins(player, coins);
		}
	}
}
