/*
 * Settings for a bonus-collection event: a refill price and duration, a list of level ids, and a
 * list of prize gifts. It has the public parameterless constructor and JSONSupport base that
 * extractData<T> requires.
 */
using Sources.Economics.Transactions;
using System.Collections.Generic;

namespace Sources.GameEvents.BonusCollection
{
    public class BonusCollectionEventData : JSONSupport
    {
        public int refillPrice;
        public long refillDuration;
        public List<int> levels = new List<int>();
        public List<BonusGift> prizes = new List<BonusGift>();

        /// <summary>
        /// Non-positive refill values are left out, so writing and then reading back keeps them at
        /// zero.
        /// </summary>
        public override JSONObject toJSON()
        {
            JSONObject o = new JSONObject();
            if (refillPrice > 0) o.set("refillPrice", refillPrice);
            if (refillDuration > 0) o.set("refillDuration", refillDuration);
            if (levels != null) o.set("levels", JSONArray.toArray(levels));
            if (prizes != null) o.set("prizes", JSONArray.toArray(prizes));
            return o;
        }

        /// <summary>
        /// A missing key leaves its default, so levels and prizes stay empty lists rather than
        /// null.
        /// </summary>
        public override void fromJSON(JSONObject obj)
        {
            if (obj.hasKey("refillPrice")) refillPrice = obj.getInt("refillPrice");
            if (obj.hasKey("refillDuration")) refillDuration = obj.getLong("refillDuration");
            if (obj.hasKey("levels")) levels = JSONArray.readInt(obj.getArray("levels"));
            if (obj.hasKey("prizes")) prizes = JSONArray.read<BonusGift>(obj.getArray("prizes"));
        }
    }
}
