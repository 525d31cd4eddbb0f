/*
 * Holds one animation entry of a map object (its MapAnimationType plus file and clip names) and
 * reads and writes it under short JSON keys, storing the type as its integer value.
 */
using Sources.World.Map.Animation;
using Sources.World.Map.Config;

namespace Sources.World.Map.Entities
{
    public class SerMapAnimation : JSONSupport
    {
        public MapAnimationType type;
        public string fileName;
        public string clipName;

        public override JSONObject toJSON()
        {
            var obj = new JSONObject();

            obj.set("at", (int) type);
            obj.set("fn", fileName);
            obj.set("cn", clipName);

            return obj;
        }

        public override void fromJSON(JSONObject obj)
        {
            type = (MapAnimationType) obj.getInt("at");
            fileName = obj.getString("fn");
            clipName = obj.getString("cn");
        }
    }
}
