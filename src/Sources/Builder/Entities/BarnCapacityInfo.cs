/*
 * One barn capacity level read from JSON: its level number, its storage size and the tool
 * quantities listed under "tools".
 */
using System.Collections.Generic;

namespace Sources.Builder.Entities
{
	public class BarnCapacityInfo : JSONSupport
	{
		public int level;
		public int storage;
		public List<ProductQuantity> tools;

		public override void fromJSON(JSONObject obj)
		{
			level = obj.getInt("level");
			storage = obj.getInt("storage");
			tools = JSONArray.read<ProductQuantity>(obj.getArray("tools"));
		}
	}
}
