/*
 * Reads the result of merging two player profiles from JSON: a merge flag, the merged player id
 * and, for each side, a MergeProfileDiff of id, coins, crystals and level.
 */
namespace Sources.Platform.Social
{
    public class MergeProfileDiff : JSONSupport
    {
        public string playerId;
        public int coins;
        public int crystals;
        public int level;

        public MergeProfileDiff() { }

        public override void fromJSON(JSONObject obj)
        {
            // The JSON key is "id", not "playerId".
            playerId = obj.getString("id");
            coins = obj.getInt("coins");
            crystals = obj.getInt("crystals");
            level = obj.getInt("level");
        }
    }

    public class MergeProfileResult : JSONSupport
    {
        public bool merge;
        public string mergedPlayerId;
        public MergeProfileDiff currentPlayer;
        public MergeProfileDiff previousPlayer;

        public MergeProfileResult() { }

        public override void fromJSON(JSONObject obj)
        {
            merge = obj.getBool("merge");
            mergedPlayerId = obj.getString("mergedPlayerId");
            // Each side is read only when its key is present; otherwise the field keeps its
            // current value, which is null on a new instance.
            if(obj.hasKey("currentPlayer"))
                currentPlayer = JSONObject.read<MergeProfileDiff>(obj.getObject("currentPlayer"));
            if (obj.hasKey("previousPlayer"))
                previousPlayer = JSONObject.read<MergeProfileDiff>(obj.getObject("previousPlayer"));
        }
    }
}
