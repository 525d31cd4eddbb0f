/*
 * Describes the current player's own farm. Tasks, profile and farm name are read from
 * Api.Instance.currentPlayer on each call, and clicks, the world UI and every hero are allowed.
 */
using System.Collections.Generic;
using Sources.World.Tasks;

namespace Sources.World.Map.Viewer
{
    public class PlayersWorldStateInfo : IWorldStateInfo
    {
        public List<CompletedTask> getCompletedTasks()
        {
            return Api.Instance.currentPlayer.completedTasks;
        }

        public bool areClicksAllowed()
        {
            return true;
        }

        public bool isWorldUIAllowed()
        {
            return true;
        }

        public bool isHeroAllowed(string heroId)
        {
            return true;
        }

        public bool isCurrentPlayerMode()
        {
            return true;
        }

        public PlayerShort getPlayerInfo()
        {
            return Api.Instance.currentPlayer;
        }

        public string getFarmName()
        {
            return Api.Instance.currentPlayer.farmName;
        }
    }
}
