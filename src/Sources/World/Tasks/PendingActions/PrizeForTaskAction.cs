/*
 * Pending action that awards a task's coin prize: it stores the amount on the completed-task
 * record and adds it to the player's coins.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Coins.PendingActions;

namespace Sources.World.Tasks.PendingActions
{
	public class PrizeForTaskAction : PendingAction
	{
		public int taskId;
		public int coins;

		public PrizeForTaskAction() : base(PendingActionType.PrizeForTask) {}

		protected override JSONObject getActionParams()
		{
			JSONObject rez = new JSONObject();

			rez.set("taskId", taskId);
			rez.set("coins", coins);

			return rez;
		}

		protected override void readActionParams(JSONObject obj)
		{
			taskId = obj.getInt("taskId");
			coins = obj.getInt("coins");
		}

		public override void updatePlayer(
			Player player
		)
		{
			CompletedTask task = player.getCompletedTaskById(taskId);
			if(task == null)
			{
				CompletedTask completedTask = new CompletedTask();
				// A record created here gets serverId set to 10; an existing record keeps its
				// serverId, and only its prize is overwritten.
				completedTask.serverId = 10;
				completedTask.taskId = taskId;
				completedTask.coinsPrize = coins;
				player.completedTasks.Add(completedTask);
			} else
			{
				task.coinsPrize = coins;
			}

			// Coins are added on every application, whether the record was new or already present.
			CoinsPendingActionUtils.addCoins(player, coins);
		}

		public override bool shouldBeRepeated(){return true;}
	}
}
