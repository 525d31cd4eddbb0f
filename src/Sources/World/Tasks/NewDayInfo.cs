/*
 * Bundles the result of a new-day check: the flag, the day data and the action that finishes the
 * day.
 */
using Sources.World.Tasks.Entities;
using Sources.World.Tasks.PendingActions;

namespace Sources.World.Tasks
{
    public class NewDayInfo
    {
		public bool hasNewDay;
		public SerTaskDay newDay;
        public FinishDayAction finishDayAction;
	}
}
