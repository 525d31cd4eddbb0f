/*
 * Pending action for buying decor identified by a task id plus a server id. Purchases are stored
 * in newPaidDecor as TaskPaidDecorItem pairs, not in paidDecor by task id alone.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Coins.PendingActions;
using Sources.World.Tasks.Entities;

namespace Sources.World.Tasks.PendingActions
{
	public class BuyNewDecorAction : PendingAction
	{
		public int taskId;
		public int serverId;
		public int price;

		public BuyNewDecorAction() : base(PendingActionType.BuyNewDecor) {}

		protected override JSONObject getActionParams()
		{
			JSONObject rez = new JSONObject();

			rez.set("taskId", taskId);
			rez.set ("serverId", serverId);
			rez.set("price", price);

			return rez;
		}

		protected override void readActionParams(JSONObject obj)
		{
			taskId = obj.getInt("taskId");
			serverId = obj.getInt ("serverId");
			price = obj.getInt("price");
		}

		public override void updatePlayer(Player player)
		{
			// The same task id with a different server id counts as a separate purchase. Only an
			// exact pair match skips the charge, so repeats of one action charge once.
			bool containsDecor = PaidDecorActionUtils.hasPlayerPaidDecor (player, taskId, serverId);
			if (!containsDecor) {
				CoinsPendingActionUtils.subtractCoins (player, price);
				TaskPaidDecorItem item = new TaskPaidDecorItem ();
				item.taskId = taskId;
				item.serverId = serverId;
				player.newPaidDecor.Add (item);
			}
		}

		public override bool shouldBeRepeated(){return true;}
	}
}
