/// <summary>
/// Records a level result as a LevelPassedAction in the pending action queue, to be delivered with
/// the next authentication or authorized request. The score is capped at 150 and the level is sent
/// zero-based: level 7 with score 200 becomes level 6, score 150.
/// </summary>
public class ApiLevel
{
	public const int MaxCoinsPerLevel = 150;
	private static ApiLevel instance;

	public ApiLevel()
	{

	}

	public void init()
	{

	}

	public void setLevelScore(int level_id, int score, int piggyCoins)
	{
		if (level_id < 0)
			return;

		if(score > MaxCoinsPerLevel)
		{
			score = MaxCoinsPerLevel;
		}

		ScoreData scoreData = new ScoreData();
		scoreData.level = level_id - 1;
		scoreData.score = score;
		scoreData.piggyCoins = piggyCoins;

		LevelPassedAction lpa = new LevelPassedAction
		{
			scoreData = scoreData
		};

		Sources.Backend.PendingActions.ApiPendingActions.Instance.addAction(lpa);
	}

	public static ApiLevel Instance
	{
		get
		{
			if (instance == null)
				instance = new ApiLevel();

			return instance;
		}
	}
}
