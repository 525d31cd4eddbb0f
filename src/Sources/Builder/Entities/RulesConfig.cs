/*
 * Reads four global rule values from a JSON object: crystals value, total fields, initial barn
 * capacity and the order cancel wait time, which is read as a long.
 */
namespace Sources.Builder.Entities
{
    public class RulesConfig : JSONSupport
    {
        public int crystalsValue;
        public int totalFields;
        public int initialBarnCapacity;
        public long cancelOrderWaitTime;
        
        public RulesConfig()
        {
        }
        
        public override void fromJSON(JSONObject obj)
        {
            crystalsValue = obj.getInt("crystalsValue");
            totalFields = obj.getInt("totalFields");
            initialBarnCapacity = obj.getInt("initialBarnCapacity");
            cancelOrderWaitTime = obj.getLong("cancelOrderWaitTime");
        }
    }
}
