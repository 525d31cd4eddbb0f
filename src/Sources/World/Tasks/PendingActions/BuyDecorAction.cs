/*
 * Pending action for buying decor by task id; applying it charges the price once and records the
 * task id in the player's paidDecor list.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Coins.PendingActions;

namespace Sources.World.Tasks.PendingActions
{
	public class BuyDecorAction : PendingAction
	{
		public int taskId;
		public int price;

		public BuyDecorAction() : base(PendingActionType.BuyDecor) {}

		protected override JSONObject getActionParams()
		{
			JSONObject rez = new JSONObject();

			rez.set("taskId", taskId);
			rez.set("price", price);

			return rez;
		}

		protected override void readActionParams(JSONObject obj)
		{
			taskId = obj.getInt("taskId");
			price = obj.getInt("price");
		}

		public override void updatePlayer(Player player)
		{
			// The membership check makes the charge idempotent: applying the action again for a
			// task id that is already paid subtracts nothing.
			if (!player.paidDecor.Contains(taskId))
			{
				CoinsPendingActionUtils.subtractCoins(player, price);
				player.paidDecor.Add(taskId);
			}
		}

		public override bool shouldBeRepeated(){return true;}
	}
}
