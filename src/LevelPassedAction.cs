// A level won: its score (capped coins) and piggy-bank coins, applied to the player's level list.
using Sources.Backend.PendingActions;

public class ScoreData : JSONSupport
{
    public int level;
    public int score;
    public int piggyCoins;

    public override JSONObject toJSON()
    {
        JSONObject obj = new JSONObject();
        obj.set("level", level);
        obj.set("score", score);
        obj.set("piggyCoins", piggyCoins);
        return obj;
    }

    public override void fromJSON(JSONObject obj)
    {
        level = obj.getInt("level");
        score = obj.getInt("score");
        piggyCoins = obj.getInt("piggyCoins");
    }
}

public class LevelPassedAction : PendingAction
{
    public ScoreData scoreData = new ScoreData();

    public LevelPassedAction() : base(PendingActionType.LevelPassed) { }

    protected override JSONObject getActionParams()
    {
        return scoreData.toJSON();
    }

    protected override void readActionParams(JSONObject obj)
    {
        scoreData = JSONObject.read<ScoreData>(obj);
    }

    // level is 0-based: the next level to pass is level.Count; a level passed again changes nothing.
    public override void updatePlayer(Player player)
    {
        if (player.level == null || scoreData.level != player.level.Count)
            return;
        player.level.Add(scoreData.score);
        player.coins += scoreData.score;
        player.piggyCoins += scoreData.piggyCoins;
    }
}
