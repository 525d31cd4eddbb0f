/*
 * Rewards for reaching a farm level, read from JSON: experience, crystals, the level number and
 * the ids listed under "unlockFields".
 */
using System.Collections.Generic;

namespace Sources.Builder.Entities
{
	public class FarmLevelBenefit : JSONSupport
	{
		public int experience;
		public int crystals;
		public int level;
		public List<int>	unlockFields;

		public override void fromJSON(JSONObject obj)
		{
			experience = obj.getInt("experience");
			crystals = obj.getInt("crystals");
			level = obj.getInt("level");
			unlockFields = JSONArray.readInt(obj.getArray("unlockFields"));
		}
	}
}
