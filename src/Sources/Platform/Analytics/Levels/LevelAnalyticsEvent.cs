/*
 * Numbers level analytics events from 1, so 0 matches none of them.
 */
namespace Sources.Platform.Analytics.Levels
{
	public enum LevelAnalyticsEvent
	{
		LevelOpen = 1,
		LevelWin = 2,
		LevelLose = 3,
		LevelAdditionalMoves = 4,
		Payment = 5
	}
}
