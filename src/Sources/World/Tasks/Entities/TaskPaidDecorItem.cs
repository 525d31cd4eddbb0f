/*
 * Pairs a task id with a server id, and converts lists of such pairs to and from a JSON array of
 * two-element arrays, [taskId, serverId].
 */
using System.Collections.Generic;

namespace Sources.World.Tasks.Entities
{
	public class TaskPaidDecorItem
	{
		public int taskId;
		public int serverId;

		public static JSONArray toArray (List<TaskPaidDecorItem> list){
			JSONArray rez = new JSONArray();

			foreach (TaskPaidDecorItem item in list) {
				JSONArray saveItem = new JSONArray();
				saveItem.root.Add(item.taskId);
				saveItem.root.Add (item.serverId);
				rez.root.Add(saveItem.root);
			}

			return rez;
		}

		public static List<TaskPaidDecorItem> readArray (JSONArray arr){
			List<TaskPaidDecorItem> rez = new List<TaskPaidDecorItem>();
			for(int i = 0; i < arr.Count; i++){
				JSONArray arrItem = arr.getArray(i); 
				// Inner arrays with fewer than two entries are skipped without error; entries
				// beyond the second are ignored.
				if(arrItem.Count >= 2){
					TaskPaidDecorItem item = new TaskPaidDecorItem();
					item.taskId = arrItem.getInt (0);
					item.serverId = arrItem.getInt(1);
					rez.Add(item);
				}
			}
			return rez;
		}
	}
}
