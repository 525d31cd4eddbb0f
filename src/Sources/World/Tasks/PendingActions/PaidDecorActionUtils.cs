/*
 * Checks by linear scan whether the player's newPaidDecor holds an item matching both the task id
 * and the server id.
 */
using Sources.World.Tasks.Entities;

namespace Sources.World.Tasks.PendingActions
{
	public static class PaidDecorActionUtils
	{
		public static bool hasPlayerPaidDecor (Player player, int taskId, int serverId) {
			bool containsDecor = false;
			foreach( TaskPaidDecorItem decorItem in player.newPaidDecor){
				if (decorItem.taskId == taskId && decorItem.serverId == serverId) {
					containsDecor = true;
					break;
				}

			}
			return containsDecor;
		}
	}
}
