// A level won: its score (capped coins) and piggy-bank coins, applied to the player's level list.
using Sources.Backend.PendingActions;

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
