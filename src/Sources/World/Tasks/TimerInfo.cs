/*
 * Holds the plain data records of the task system: a running timer and its remaining time, a
 * completed task with a compact positional JSON form, and the task ids shown since the app started
 * with a day percentage. CompletedTask.toArray and readArray are the two halves of one format, so
 * a change to one must be made in the other as well. convertToLocalTime rewrites endTime through
 * Player.convertTime, using the given server and local times.
 */
using System;
using System.Collections.Generic;
using Sources.World.Tasks.Entities;

namespace Sources.World.Tasks {
    public class TimerInfo {
        public long finishedAtTime = 0;
        public long duration = 0;
        public int coinsToFinish = 0;
        public bool finished = false;
        public SerTask task = null;

        /// <summary>
        /// Returns the time in millis till the task to be finished
        /// </summary>
        /// <returns>the time in millis</returns>
        public long getTimeTillEnd() {
            // The result is not clamped at zero: once finishedAtTime has passed it turns negative
            // and tells how long ago the timer ran out.
            long remained = this.finishedAtTime - TimeUtilsMS.Now;
            return remained;
        }
    }

    public class CompletedTask {
        /// <summary>
        /// Internal identifier of a task
        /// </summary>
        public Int32 taskId = 0;
        /// <summary>
        /// Original server's id of a task
        /// </summary>
        public Int32 serverId = 0;
        public long endTime = 0;
        public int coinsPrize = 0;

        public CompletedTask() {}

        public void convertToLocalTime(long serverTime, long localTime) {
            // shift the date for the server-local difference
            this.endTime = Player.convertTime(this.endTime, serverTime, localTime);
        }

        /// <summary>
        /// Writes each task as a positional array [taskId, serverId, endTime, coinsPrize] and drops
        /// trailing fields that are zero, which keeps the saved form short.
        /// </summary>
        public static JSONArray toArray(List<CompletedTask> list) {
            var result = new JSONArray();
            foreach (var item in list) {
                var arr = new JSONArray();
                arr.root.Add(item.taskId);
                arr.root.Add(item.serverId);
                // endTime is still written as zero when coinsPrize is not zero, because readArray
                // reads by position and coinsPrize must stay at index 3. Example: endTime 0 and
                // coinsPrize 5 give [id, sid, 0, 5], while both zero give [id, sid].
                if (item.endTime != 0 || item.coinsPrize != 0) {
                    arr.root.Add(item.endTime);
                }
                if (item.coinsPrize != 0) {
                    arr.root.Add(item.coinsPrize);
                }
                result.root.Add(arr.root);
            }
            return result;
        }

        /// <summary>
        /// Reverses toArray by position, so a trailing field that is missing keeps its default of
        /// zero.
        /// </summary>
        public static List<CompletedTask> readArray(JSONArray arr) {
            var result = new List<CompletedTask>();
            for (int i = 0; i < arr.Count; i++) {
                var el = arr.getArray(i);
                // Entries with fewer than two elements are skipped without error, so the list can
                // be shorter than arr.Count.
                if (el.Count >= 2) {
                    var item = new CompletedTask();
                    item.taskId = el.getInt(0);
                    item.serverId = el.getInt(1);
                    if (el.Count >= 3) {
                        item.endTime = el.getLong(2);
                    }
                    if (el.Count >= 4) {
                        item.coinsPrize = el.getInt(3);
                    }
                    result.Add(item);
                }
            }
            return result;
        }
    }

    /**
     * Tasks that have been shown to a client since client's app start
     */
    public class ShownTasksState : JSONSupport {
        public List<int> visibleTasks = new List<int>();
        public float dayPercents = 0;

        public ShownTasksState() {
        }

        /// <summary>
        /// The keys "dayPercents" and "tasks" must match the ones fromJSON reads.
        /// </summary>
        public override JSONObject toJSON() {
            var jObj = new JSONObject();
            jObj.set("dayPercents", this.dayPercents);
            jObj.set("tasks", JSONArray.toArray(this.visibleTasks));
            return jObj;
        }

        public override void fromJSON(JSONObject obj) {
            this.dayPercents = obj.getFloat("dayPercents");
            this.visibleTasks = JSONArray.readInt(obj.getArray("tasks"));
        }
    }
}
