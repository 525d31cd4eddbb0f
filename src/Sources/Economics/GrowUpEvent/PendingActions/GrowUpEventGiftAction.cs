/*
 * Records a grow-up event gift as a pending action: the gift and a level offset round-trip through
 * JSON, and applying it to a player grants the gift at the action's time and moves the player's
 * gift level.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.PendingActions;

namespace Sources.Economics.GrowUpEvent.PendingActions
{
	public class GrowUpEventGiftAction : PendingAction
	{
		public GrowUpEventGiftAction() : base(PendingActionType.GrowUpEventGift)
		{}

		public BonusGift gift;
		public int giftLevel = -1;

		protected override JSONObject getActionParams()
		{
			JSONObject obj = new JSONObject();
			obj.set("gift", gift.toJSON());
			obj.set("giftLevel", giftLevel);

			return obj;
		}

		protected override void readActionParams(JSONObject obj)
		{
			gift = JSONObject.read<BonusGift>(obj.getObject("gift"));
			giftLevel = obj.getInt("giftLevel");
		}

		public override void updatePlayer(Player player)
		{
			TransactionsPendingActionsUtils.addGift(player, gift, actionTime);
			// The gift level is relative to the event level: with growUpEventLevel 3 and giftLevel
			// 2 the player's growUpEventGiftLevel becomes 5.
			player.growUpEventGiftLevel = player.growUpEventLevel + giftLevel;
		}
	}
}
