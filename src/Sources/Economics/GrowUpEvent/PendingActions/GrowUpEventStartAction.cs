/*
 * Pending action that starts a grow-up event: it carries the event level through JSON, and
 * applying it stores that level, stamps the start with the action's time and resets the gift level
 * to 0.
 */
using Sources.Backend.PendingActions;

namespace Sources.Economics.GrowUpEvent.PendingActions
{
	public class GrowUpEventStartAction : PendingAction
	{
		public GrowUpEventStartAction() : base(PendingActionType.GrowUpEventStart)
		{}

		public int growUpEventLevel;

		protected override JSONObject getActionParams()
		{
			JSONObject obj = new JSONObject();
			obj.set("growUpEventLevel", growUpEventLevel);

			return obj;
		}

		protected override void readActionParams(JSONObject obj)
		{
			growUpEventLevel = obj.getInt("growUpEventLevel");
		}

		public override void updatePlayer(Player player)
		{
			player.growUpEventLevel = growUpEventLevel;
			player.growUpEventStart = actionTime;
			player.growUpEventGiftLevel = 0;
		}
	}
}
