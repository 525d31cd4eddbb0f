using Sources.Platform;
using Sources;
using Sources.Economics.DailyBonus;
using Sources.common;
using Sources.Economics.Boosters.UI;
using Sources.PopUps.TaskPopUp;
using Sources.PopUps.LevelPopUp;
using Sources.PopUps.FarmFriendsPopUp;
using Sources.common.tutorial;
using Sources.common.tutorial.chooselevel;
using Sources.Builder.Tutorials;
using Sources.World.Map.MainCharacters;

public class LevelTutorialRunner
{
	/// A function that checks that is time to run the tutorial
	/// <br/> scene - which scene
	public delegate bool Checker (LevelScene scene);
	
	/// A function that actually starts the tutorial
	public delegate void Runner (LevelScene scene);
	
	public LevelTutorialRunner(Runner startTutorial, Checker isTimeForTutorial = null)
	{
		if (isTimeForTutorial == null)
		{
			isTimeForTutorial = delegate(LevelScene scene) { return true; };
		}

		this.isTimeForTutorial = isTimeForTutorial;
		this.startTutorial = startTutorial;
	}
	
	public Checker isTimeForTutorial;
	public Runner startTutorial;
}
