using System.Collections.Generic;
using Sources.World.Tasks;

namespace Sources.World.Map.Viewer
{
    // A friend's farm is only looked at: no taps and no building UI; its heroes are those that the
    // friend's own completed tasks spawn.
    public class FriendWorldStateInfo : IWorldStateInfo
    {
        private readonly PlayerShort friend;

        public FriendWorldStateInfo(PlayerShort friend)
        {
            this.friend = friend;
        }

        public List<CompletedTask> getCompletedTasks()
        {
            return friend.completedTasks;
        }

        public bool areClicksAllowed()
        {
            return false;
        }

        public bool isWorldUIAllowed()
        {
            return false;
        }

        public bool isHeroAllowed(string heroId)
        {
            return true;
        }

        public bool isCurrentPlayerMode()
        {
            return false;
        }

        public PlayerShort getPlayerInfo()
        {
            return friend;
        }

        public string getFarmName()
        {
            return friend.farmName;
        }
    }
}
