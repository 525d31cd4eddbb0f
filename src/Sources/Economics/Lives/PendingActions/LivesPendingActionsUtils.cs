/*
 * Extends unlimited lives: while the current period still ends after now, only the duration grows
 * and startTime is ignored; otherwise a fresh period begins at startTime.
 */
namespace Sources.Economics.Lives.PendingActions
{
	public static class LivesPendingActionsUtils
	{
		public static void addUnlimitedLives(Player player, long startTime, long duration)
		{
			long now = TimeUtilsMS.Now;
			long currentEnd = player.unlimitedLifesStartTime + player.unlimitedLifesDuration;
			if(currentEnd > now) {
				player.unlimitedLifesDuration += duration;
			}
			else {
				player.unlimitedLifesStartTime = startTime;
				player.unlimitedLifesDuration = duration;
			}
		}
	}
}
