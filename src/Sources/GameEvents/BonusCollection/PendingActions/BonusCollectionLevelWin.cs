/*
 * A pending action for a won bonus level, carrying the score data and the event id in one JSON
 * object. Applying it advances the player's level count and adds the score as coins.
 */
using UnityEngine;
using Sources.Backend.PendingActions;

namespace Sources.GameEvents.BonusCollection.PendingActions
{
    public class BonusCollectionLevelWin : PendingAction
    {
        public int eventId;
        public ScoreData scoreData;

        public BonusCollectionLevelWin()
            : base(PendingActionType.BonusCollectionLevelWin)
        {
        }

        protected override JSONObject getActionParams()
        {
            // The score data's own JSON is the base object, so eventId sits beside its fields and
            // readActionParams reads both from the same object.
            JSONObject result = scoreData.toJSON();
            result.set("eventId", eventId);
            return result;
        }

        protected override void readActionParams(JSONObject obj)
        {
            scoreData = JSONObject.read<ScoreData>(obj);
            eventId = obj.getInt("eventId");
        }

        public override void updatePlayer(Player player)
        {
            ScoreData sd = this.scoreData;


            // Only a new, higher level up to 8 counts. Replaying level 3 when levels is already 5
            // gives no coins, and level 9 is ignored.
            if (sd.level > player.bonusCollection.levels && sd.level <= 8)
            {
                player.bonusCollection.levels = sd.level;
                player.coins += sd.score;
            }
        }

        public override bool shouldBeRepeated()
        {
            return true;
        }
    }
}
