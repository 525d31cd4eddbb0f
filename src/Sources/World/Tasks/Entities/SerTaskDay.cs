/*
 * Serializes one day of tasks (its id, icon, debug flag, task list and spawning points) under the
 * short keys "di", "ic", "d", "t" and "sp".
 */
using System.Collections.Generic;

namespace Sources.World.Tasks.Entities
{
	public class SerTaskDay : JSONSupport
	{
		public int dayId;
		public string dayIcon;
		public bool isDebug;

		public List<SerTask> tasks = new List<SerTask>();
		public List<SerTaskSpawningPoint> spawningPoints = new List<SerTaskSpawningPoint>();

		public SerTaskDay() {}
        // ========================= SERIALIZATION METHODS  =========================
        public override JSONObject toJSON()
		{
			JSONObject rez = new JSONObject();

			rez.set("di", dayId);
			rez.set("t", tasks);
			rez.set("ic", dayIcon);
            rez.set("sp", this.spawningPoints);
			rez.set("d", isDebug);

			return rez;
		}

		public override void fromJSON(JSONObject obj)
		{
			dayId = obj.getInt("di");
			dayIcon = obj.getString("ic");
			tasks = JSONArray.read<SerTask>(obj.getArray("t"));
            // Data without "sp" leaves the list at its initial empty value instead of reading it.
            if (obj.hasKey("sp"))
            {
                spawningPoints = JSONArray.read<SerTaskSpawningPoint>(obj.getArray("sp"));
            }
			isDebug = obj.getBool("d");
		}
	}
}
