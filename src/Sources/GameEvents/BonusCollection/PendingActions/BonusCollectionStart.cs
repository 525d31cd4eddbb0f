/*
 * A pending action that starts a bonus-collection event for the player. Only the event id is
 * serialized. Applying it sets that id and resets progress to a fresh run: 3 lives, no levels, no
 * gifts and no recorded loss.
 */
using Sources.Backend.PendingActions;
using Sources.GameEvents.BonusCollection.Entities;
using Sources.GameEvents.BonusCollection;

namespace Sources.GameEvents.BonusCollection.PendingActions
{
    public class BonusCollectionStart : PendingAction
    {
        public int eventId;

        public BonusCollectionStart()
            : base(PendingActionType.BonusCollectionStart)
        {
        }

        protected override JSONObject getActionParams()
        {
            JSONObject result = new JSONObject();
            result.set("eventId", eventId);
            return result;
        }

        protected override void readActionParams(JSONObject obj)
        {
            eventId = obj.getInt("eventId");
        }

        public override void updatePlayer(Player player)
        {
            // Any progress left from a previous event is discarded here.
            player.bonusCollection.eventId = this.eventId;
            player.bonusCollection.levels = 0;
            player.bonusCollection.lives = 3;
            player.bonusCollection.gifts = 0;
            player.bonusCollection.lastLose = 0;
        }
    }
}
