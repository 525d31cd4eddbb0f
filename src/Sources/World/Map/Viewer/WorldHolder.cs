// Holds the farm's world, tasks and dialogs data read from Resources (world/world, world/tasks,
// world/dialogs), and works out from a list of completed tasks the state of each group, the
// heroes' spawning points and the groups that show a running task timer.
using System.Collections;
using System.Collections.Generic;
using Sources.Utilities.Loading;
using Sources.World.Dialogs.Entities;
using Sources.World.Map.Entities;
using Sources.World.Tasks;
using Sources.World.Tasks.Entities;

namespace Sources.World.Map.Viewer
{
    public class WorldHolder
    {
        private const string WORLD_FILE = "world/world";
        private const string TASKS_FILE = "world/tasks";
        private const string DIALOGS_FILE = "world/dialogs";

        private static WorldHolder instance;

        /// <summary>
        /// Null until a load runs; getWorldState, getHeroSpawningPoints and getTimerGroups read
        /// tasks, so a load must come first.
        /// </summary>
        public SerWorld world;
        public SerAllTasks tasks;
        public SerAllDialogs dialogs;

        public static WorldHolder Instance
        {
            get { return instance ?? (instance = new WorldHolder()); }
        }

        public LoadingTask getLoadingTask()
        {
            // Each call returns a new loading task that runs loadAsync.
            return new LoadingTaskCoroutineSimple(loadAsync);
        }

        private IEnumerator loadAsync(CallbackPercents percents)
        {
            // The three files are read in order, with progress split 0–60, 60–85 and 85–100
            // percent. The fields are set only after all three reads; when world is already
            // loaded, the method just reports 100.
            if (world == null)
            {
                var w = new JsonResource.Result<SerWorld>();
                yield return JsonResource.readResouceFromFileAsync(WORLD_FILE, LoadingTaskList.createModifiedPercent(percents, 0, 60), w);
                var t = new JsonResource.Result<SerAllTasks>();
                yield return JsonResource.readResouceFromFileAsync(TASKS_FILE, LoadingTaskList.createModifiedPercent(percents, 60, 85), t);
                var d = new JsonResource.Result<SerAllDialogs>();
                yield return JsonResource.readResouceFromFileAsync(DIALOGS_FILE, LoadingTaskList.createModifiedPercent(percents, 85, 100), d);
                world = w.value;
                tasks = t.value;
                dialogs = d.value;
            }
            percents(100);
        }

        public void loadWorld()
        {
            // Only world is checked: once it is set, none of the three files is read again.
            if (world == null)
            {
                world = JsonResource.readResouceFromFile<SerWorld>(WORLD_FILE);
                tasks = JsonResource.readResouceFromFile<SerAllTasks>(TASKS_FILE);
                dialogs = JsonResource.readResouceFromFile<SerAllDialogs>(DIALOGS_FILE);
            }
        }

        // The task editor reads the files again each time.
        public void loadWorld(CallbackVoid callback, bool testEditor)
        {
            // Clearing world forces all three files to be read again before the callback runs.
            if (testEditor)
                world = null;
            loadWorld();
            callback();
        }

        private static bool isDone(CompletedTask task)
        {
            // Done once the end time is at or before now; a task with a future end time is still
            // running.
            return task.endTime <= TimeUtilsMS.Now;
        }

        private CompletedTask findCompleted(List<CompletedTask> completed, int taskId)
        {
            // The first entry with the id wins when several share it.
            foreach (var c in completed)
            {
                if (c.taskId == taskId)
                    return c;
            }
            return null;
        }

        // The state a done task leaves its group in: the state of the chosen variation, else the
        // last state it changes to.
        public static string getTaskFinalState(SerTask task, int serverId)
        {
            // A variation chosen by serverId comes first. Otherwise the last ChangeState action
            // wins: actions changing to a and then to b give b. Null means the task changes no
            // state.
            string state = task.getStateByServerId(serverId);
            if (state != null)
                return state;
            foreach (var action in task.actions)
            {
                if (action.type == TaskActionType.ChangeState)
                    state = action.stateId;
            }
            return state;
        }

        public Dictionary<string, string> getWorldState(List<CompletedTask> completed)
        {
            var result = new Dictionary<string, string>();
            // Days and tasks are walked in order, so when several done tasks set the same group,
            // the later one overwrites the state.
            foreach (var day in tasks.days)
            {
                foreach (var task in day.tasks)
                {
                    CompletedTask done = findCompleted(completed, task.taskId);
                    if (done == null || !isDone(done) || task.groupId == null)
                        continue;
                    string state = getTaskFinalState(task, done.serverId);
                    if (state != null)
                        result[task.groupId] = state;
                }
            }
            return result;
        }

        public Dictionary<string, string> getHeroSpawningPoints(List<CompletedTask> completed, IWorldStateInfo worldState)
        {
            var result = new Dictionary<string, string>();
            foreach (var day in tasks.days)
            {
                foreach (var point in day.spawningPoints)
                {
                    CompletedTask from = findCompleted(completed, point.taskId);
                    // A point with taskId 0 spawns from the start; otherwise its task must be
                    // done. A temporary point stops once its spawnUntilTaskId task is done. A null
                    // worldState allows every hero, and later points for the same hero replace
                    // earlier ones.
                    if (point.taskId != 0 && (from == null || !isDone(from)))
                        continue;
                    if (point.isTemporary)
                    {
                        CompletedTask until = findCompleted(completed, point.spawnUntilTaskId);
                        if (until != null && isDone(until))
                            continue;
                    }
                    if (worldState == null || worldState.isHeroAllowed(point.heroId))
                        result[point.heroId] = point.trackId;
                }
            }
            return result;
        }

        public Dictionary<string, TimerInfo> getTimerGroups(List<CompletedTask> completed)
        {
            var result = new Dictionary<string, TimerInfo>();
            foreach (var done in completed)
            {
                SerTask task = tasks.getTaskById(done.taskId);
                // Only running tasks with a group and a positive timer time get a timer. Results
                // are keyed by group, so a later entry for the same group replaces an earlier one.
                if (task == null || task.groupId == null || isDone(done) || task.getTimerTime() <= 0)
                    continue;
                result[task.groupId] = TaskManager.createTimer(task, done);
            }
            return result;
        }
    }
}
