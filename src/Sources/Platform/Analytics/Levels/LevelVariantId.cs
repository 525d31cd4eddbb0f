/*
 * Serializes a level number and a version string to and from a JSON object, using the keys "level"
 * and "version" in both directions so a round trip matches.
 */
namespace Sources.Platform.Analytics.Levels
{
    public class LevelVariantId: JSONSupport
    {
        public int levelId;
        public string version;

        public LevelVariantId()
        {
        }

        public override JSONObject toJSON()
        {
            JSONObject obj = new JSONObject();
            obj.set("level", levelId);
            obj.set("version", version);
            return obj;
        }

        public override void fromJSON(JSONObject obj)
        {
            levelId = obj.getInt("level");
            version = obj.getString("version");
        }
    }
}
