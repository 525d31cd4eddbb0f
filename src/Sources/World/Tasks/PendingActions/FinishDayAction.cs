/*
 * Pending action that closes a day: it serializes the day id and bonus gift, and applying it
 * grants the gift and records the day as finished.
 */
using Sources.Backend;
using Sources.Backend.PendingActions;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.PendingActions;
using UnityEngine;

namespace Sources.World.Tasks.PendingActions
{
	public class FinishDayAction : PendingAction
	{
		public BonusGift gift;
		public int dayId;

		public FinishDayAction() : base(PendingActionType.FinishDay) {}

		protected override JSONObject getActionParams()
		{
			JSONObject rez = new JSONObject();

			rez.set("day", dayId);
			// gift must be set before serialization, because toJSON is called on it directly.
			rez.set("gift", gift.toJSON());

			return rez;
		}

		protected override void readActionParams(JSONObject obj)
		{
			gift = JSONObject.read<BonusGift>(obj.getObject("gift"));
			dayId = obj.getInt("day");
		}

		public override void updatePlayer(Player player)
		{
			// The gift is stamped with the current clock at apply time, not with the action's own
			// time.
			TransactionsPendingActionsUtils.addGift(player, gift, TimeUtilsMS.Now);
            player.finishedDay = dayId;
		}

		public override bool shouldBeRepeated(){return true;}
	}
}
