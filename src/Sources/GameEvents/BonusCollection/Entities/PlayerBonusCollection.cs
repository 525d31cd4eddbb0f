/*
 * Holds a player's progress in the bonus-collection event: event id, highest bonus level reached,
 * remaining lives, id of the last opened gift and the time of the last loss. It converts to and
 * from JSON using the same five keys in both directions, and lastLose can be shifted from server
 * time to local time.
 */
using UnityEngine;
using Sources.GameEvents.BonusCollection;

namespace Sources.GameEvents.BonusCollection.Entities
{
    public class PlayerBonusCollection : JSONSupport
    {
        public int eventId;
        public int levels;
        public int lives;
        public int gifts;
        public long lastLose;

        public PlayerBonusCollection()
        {
        }

        public override void fromJSON(JSONObject obj)
        {
            eventId = obj.getInt("eventId");
            levels = obj.getInt("levels");
            lives = obj.getInt("lives");
            gifts = obj.getInt("gifts");
            lastLose = obj.getLong("lastLose");
        }

        public override JSONObject toJSON()
        {
            // Starts from the base object, so anything the base class writes is kept alongside
            // these five fields.
            JSONObject result = base.toJSON();
            result.set("eventId", eventId);
            result.set("levels", levels);
            result.set("lives", lives);
            result.set("gifts", gifts);
            result.set("lastLose", lastLose);

            return result;
        }

        /// <summary>
        /// A lastLose of zero means no recorded loss and is left as is, so only a real timestamp is
        /// shifted through Player.convertTime.
        /// </summary>
        public void convertToLocalTime(long serverTime, long localTime)
        {
            if (lastLose != 0)
            {
                lastLose = Player.convertTime(lastLose, serverTime, localTime);
            }
        }
    }
}
