/*
 * Round-trips a camera border entry through JSON: the border type as an int under "t", the
 * position through SerObject's vector helpers under "p", and minDay under "m". The keys in both
 * methods must match.
 */
using Sources.World.Map.Isometry;
using UnityEngine;

namespace Sources.World.Map.Entities
{
	public class SerCameraBorderInfo : JSONSupport
	{
		public IsoInput.CameraBorder type;
		public Vector3 position;
		public int minDay;

		public override void fromJSON(JSONObject obj)
		{
			type = (IsoInput.CameraBorder)obj.getInt("t");
			position = SerObject.vector3FromJson(obj.getObject("p"));
			minDay = obj.getInt("m");
		}

		public override JSONObject toJSON()
		{
			JSONObject ret = new JSONObject();

			ret.set("t", (int)type);
			ret.set("p", SerObject.vector3ToJson(position));
			ret.set("m", minDay);

			return ret;
		}
	}
}
