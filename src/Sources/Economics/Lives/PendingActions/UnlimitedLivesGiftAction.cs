/*
 * Pending action that grants a bonus gift, used here for unlimited-lives time, through the shared
 * gift helper at the action's time, with the gift stored as JSON.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.PendingActions;

namespace Sources.Economics.Lives.PendingActions
{
	public class UnlimitedLivesGiftAction : PendingAction
	{
		public UnlimitedLivesGiftAction() : base(PendingActionType.UnlimitedLivesGift)
		{}

		public BonusGift gift;

		protected override JSONObject getActionParams()
		{
			JSONObject obj = new JSONObject();
			obj.set("gift", gift.toJSON());
			return obj;
		}

		protected override void readActionParams(JSONObject obj)
		{
			gift = JSONObject.read<BonusGift>(obj.getObject("gift"));
		}

		public override void updatePlayer(Player player)
		{
			TransactionsPendingActionsUtils.addGift(player, gift, actionTime);
		}

		/// <summary>
		/// Marks this action as one to be repeated; the pending-action handling decides what that
		/// means.
		/// </summary>
		public override bool shouldBeRepeated()
		{
			return true;
		}
	}
}
