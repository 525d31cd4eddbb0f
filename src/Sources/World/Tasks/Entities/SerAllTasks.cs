/*
 * The full task set read from JSON: days under "d" and custom days under "cd". fromJSON removes
 * debug days unless isDebugMode is true, which it never is here. It then rebuilds lookups from
 * task id to task and to its day, from group id to variation task, and from custom id to custom
 * task. On a duplicate key, the later entry replaces the earlier one. The getters return null for
 * unknown ids. toJSON writes only the two lists, since the lookups are rebuilt on every read.
 */
using System.Collections.Generic;
using Sources.World.Dialogs.Entities;
using UnityEngine;
using UnityEngine.Serialization;

namespace Sources.World.Tasks.Entities
{
    public class SerAllTasks : JSONSupport
    {
        public List<SerTaskDay> days = new List<SerTaskDay>();
        public List<SerTaskCustomDay> customDays = new List<SerTaskCustomDay>();

        readonly Dictionary<int, SerTask> tasks = new Dictionary<int, SerTask>();
        readonly Dictionary<int, SerTaskDay> tasksDays = new Dictionary<int, SerTaskDay>();
        readonly Dictionary<string, SerTask> variationTasks = new Dictionary<string, SerTask>();
        public readonly Dictionary<string, SerCustomTask> customTasks = new Dictionary<string, SerCustomTask>();

        public SerCustomTask getCustomTaskById(string id) {
            if (customTasks.ContainsKey(id))
                return customTasks[id];
            return null;
        }

        public SerTask getTaskById(int id) {
            return tasks.ContainsKey(id) ? tasks[id] : null;
        }

        public SerTaskDay getTaskDay(int id) {
            return tasksDays.ContainsKey(id) ? tasksDays[id] : null;
        }

        public SerTask getVariationTaskForGroup(string group_id) {
            return variationTasks.ContainsKey(group_id) ? variationTasks[group_id] : null;
        }

        public override void fromJSON(JSONObject obj)
        {
            days = JSONArray.read<SerTaskDay>(obj.getArray("d"));

            var isDebug = isDebugMode();
            if (!isDebug)
            {
                // Stepping i back after RemoveAt keeps the element that moves into slot i from
                // being skipped.
                for (int i = 0; i < days.Count; i++)
                {
                    if (days[i].isDebug)
                    {
                        days.RemoveAt(i);
                        i--;
                    }
                }
            }

            // Clearing first keeps a repeated fromJSON from leaving entries of earlier data.
            tasks.Clear();
            tasksDays.Clear();
            variationTasks.Clear();
            foreach (var day in days)
            {
                foreach (var task in day.tasks)
                {
                    tasks[task.taskId] = task;
                    tasksDays[task.taskId] = day;

                    // Only the last variation task read for a group is kept.
                    if (task.isVariationTask && task.groupId != null)
                        variationTasks[task.groupId] = task;
                }
            }

            customDays = JSONArray.read<SerTaskCustomDay>(obj.getArray("cd"));

            customTasks.Clear();
            foreach (var customDay in customDays)
            {
                foreach (var task in customDay.tasks)
                {
                    // Custom tasks without an id are skipped, since a Dictionary key cannot be
                    // null.
                    if (task.taskId != null) customTasks[task.taskId] = task;
                }
            }
        }

        public override JSONObject toJSON()
        {
            var json = new JSONObject();
            json.set("d", days);
            json.set("cd", customDays);
            return json;
        }

        public static bool isDebugMode()
        {
            return false;
        }
    }
}
