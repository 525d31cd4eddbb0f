/*
 * Selects the some-time-later mode: default or night mode.
 */
namespace Sources.World.Tasks.Entities
{
	public enum SomeTimeLaterMode
	{
		Default,
		NightMode
	}
}
