/*
 * Plain data holder with three public fields and no logic.
 */
namespace Sources.Builder.FarmLevel
{
	public class FarmLevelInfo
	{
		public bool hasNextLevel;
		public int currentLevelExperience;
		public int nextLevelExperience;
	}
}
