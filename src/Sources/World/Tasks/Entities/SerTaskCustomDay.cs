/*
 * Wraps a list of custom tasks and round-trips it as a JSON object whose only key, "t", holds the
 * task array.
 */
using System.Collections.Generic;

namespace Sources.World.Tasks.Entities
{
	public class SerTaskCustomDay : JSONSupport
	{
		public List<SerCustomTask> tasks = new List<SerCustomTask>();
		public SerTaskCustomDay() {}

		// ========================= SERIALIZATION METHODS  =========================
		public override JSONObject toJSON()
		{
			var rez = new JSONObject();
			rez.set("t", tasks);
			return rez;
		}

		public override void fromJSON(JSONObject obj)
		{
			tasks = JSONArray.read<SerCustomTask>(obj.getArray("t"));
		}
	}
}
