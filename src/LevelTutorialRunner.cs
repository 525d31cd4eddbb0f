using Sources.Platform;
using Sources;
using Sources.PopUps.DailyBonus;
using Sources.UI.LevelGUI;
using Sources.PopUps.GameStartPopUps;
using Sources.World.DialogPopUp;
using Sources.Economics.UserProfile;
using Sources.Economics.Commodities;
using Sources.Economics.DailyBonus;
using Sources.Economics.MoneyConverter;
using Sources.UI.MainScreenGUI;
using Sources.PopUps.ShopPopUp;
using Sources.UIUtils;
using Sources.Platform.Share;
using Sources.PopUps.StateEconomyPopUp;
using Sources.World.Parser;
using Sources.World.Parser.MapStructures;
using Sources.World.Scene;
using Sources.PopUps.MasterClassPopUp.HintCategory;
using Sources.PopUps.MasterClassPopUp.GameBonusCategory;
using Ark;
using Sources.UI.Elements;
using Sources.common;
using Sources.common.fail.popups;
using Sources.common.fail;
using Sources.common.rating;
using Sources.PopUps.RatingGetStarted;
using Sources.common.gglocalizationstub;
using Sources.PopUps.ChooseLevel;
using Sources.Economics.Boosters.UI;
using Sources.PopUps.ShopPopUp.Def;
using Sources.PopUps.DailyTaskPopUp;
using Modules.general.pausemanager;
using Sources.PopUps.ActionListPopUp;
using static Sources.common.rating.RateChecker;
using Sources.PopUps.TaskPopUp;
using Sources.Economics.Stars;
using BalancerUtils;
using BalancerUtils.General;
using Sources.PopUps.LevelPopUp;
using Sources.PopUps.LevelPopUp.VisualUtils;
using Sources.PopUps.LevelPopUp.HugGrowUp;
using Sources.PopUps.WinPopUp;
using Sources.PopUps.LosePopUp;
using Sources.PopUps.WinPopUp.PrizeBoard;
using Sources.PopUps.WinPopUp.Stars;
using Sources.PopUps.WinPopUp.PrizeBoard.Cell;
using Sources.PopUps.WinPopUp.PoofTeriosGrowTeaching;
using Sources.PopUps.LevelPopUp.PigletCollect;
using Sources.PopUps.WinPopUp.BackLight;
using Sources.PopUps.WinPopUp.ProgressBarLight;
using Sources.PopUps.FarmFriendsPopUp;
using Sources.PopUps.GiftPopUp;
using Sources.common.camera.snapmnager;
using Sources.UI;
using Modules.CallaVel.Unity;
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
