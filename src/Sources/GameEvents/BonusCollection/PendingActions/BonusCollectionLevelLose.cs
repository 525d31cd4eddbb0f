/*
 * A pending action that records a lost bonus level. It serializes only the event id. When applied
 * to a player, it spends one life, clears progress once lives reach zero and stamps the loss time.
 * shouldBeRepeated returns true.
 */
using UnityEngine;
using Sources.Backend.PendingActions;
using Sources.GameEvents.BonusCollection.Entities;
using Sources.GameEvents.BonusCollection;

namespace Sources.GameEvents.BonusCollection.PendingActions
{
    public class BonusCollectionLevelLose : PendingAction
    {
        public int eventId;

        public BonusCollectionLevelLose()
            : base(PendingActionType.BonusCollectionLevelLose)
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
            // Lives never go below zero, and the reset below also runs when lives were already 0.
            // Example: 1 life becomes 0, so levels and gifts are cleared; 2 lives become 1 and
            // progress is kept.
            if (player.bonusCollection.lives > 0)
            {
                player.bonusCollection.lives--;
            }

            if (player.bonusCollection.lives == 0)
            {
                player.bonusCollection.levels = 0;
                player.bonusCollection.gifts = 0;
            }


            // Recorded on every loss, even when no lives are left.
            player.bonusCollection.lastLose = this.actionTime;
        }

        public override bool shouldBeRepeated()
        {
            return true;
        }
    }
}
