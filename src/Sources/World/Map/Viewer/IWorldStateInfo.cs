using System.Collections.Generic;

using Sources.World.Tasks;

namespace Sources.World.Map.Viewer
{
	public interface IWorldStateInfo
	{
		/// <summary>
		/// Returns ids of all completed tasks. Completed task under the hood its task which
		/// was already claimed by user
		/// </summary>
		List<CompletedTask> getCompletedTasks();


		/// <summary>
		/// Returns true if current state allows player to aproach to farm elements
		/// </summary>
		bool areClicksAllowed();


		/// <summary>
		/// returns true if we are allowed to show building UI
		/// </summary>
		bool isWorldUIAllowed();


		/// <summary>
		/// Returns true if provided hero id is allowed in current state
		/// </summary>
		bool isHeroAllowed(string heroId);


		/// <summary>
		/// Returns true if current state can make us work with data of user himself
		/// </summary>
		bool isCurrentPlayerMode();


		PlayerShort getPlayerInfo();


		string getFarmName();
	}
}
