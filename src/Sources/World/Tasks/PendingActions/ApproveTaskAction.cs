/*
 * Records approval of a task as a pending action that serializes the task id, server id and timer
 * duration. Applying it to the player upserts a completed-task record whose end time is the action
 * time plus the duration.
 */
using Sources.Backend.PendingActions;

namespace Sources.World.Tasks.PendingActions
{
    public class ApproveTaskAction : PendingAction
    {
        public int taskId;
        public int serverId;
        public long timerDuration;

        public ApproveTaskAction() : base(PendingActionType.ApproveTask)
        {
        }

        protected override JSONObject getActionParams()
        {
            JSONObject rez = new JSONObject();

            rez.set("taskId", taskId);
            rez.set("serverId", serverId);
            rez.set("duration", timerDuration);

            return rez;
        }

        protected override void readActionParams(JSONObject obj)
        {
            taskId = obj.getInt("taskId");
            serverId = obj.getInt("serverId");
            timerDuration = obj.getLong("duration");
        }

        public override void updatePlayer(
            Player player
        )
        {
            // Upsert by task id: applying the action again updates the existing record instead of
            // adding a second one. Example: actionTime 1000 and timerDuration 300 give endTime
            // 1300 in either branch.
            CompletedTask task = player.getCompletedTaskById(taskId);
            if (task == null)
            {
                CompletedTask completedTask = new CompletedTask();
                completedTask.serverId = serverId;
                completedTask.taskId = taskId;
                completedTask.endTime = actionTime + timerDuration;
                player.completedTasks.Add(completedTask);
            }
            else
            {
                task.serverId = serverId;
                task.endTime = actionTime + timerDuration;
            }
        }

        public override bool shouldBeRepeated()
        {
            return true;
        }
    }
}
