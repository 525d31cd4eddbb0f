/*
 * Serializes a map building as a JSON object holding its type's integer value under "t" and its id
 * under "id"; fromJSON reads back the same keys.
 */
using Sources.World.Map.Buildings;
using UnityEngine;

namespace Sources.World.Map.Entities
{
	[System.Serializable]
	public class SerBuilding : JSONSupport
	{
		public MapBuildingType type;
		public int id;

		public override JSONObject toJSON()
		{
			JSONObject ret = new JSONObject();

			ret.set("t", (int)type);
			ret.set("id", id);

			return ret;
		}

		public override void fromJSON(JSONObject obj)
		{
			type = (MapBuildingType)obj.getInt("t");
			id = obj.getInt("id");
		}
	}
}
