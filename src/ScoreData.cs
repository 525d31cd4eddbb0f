/// <summary>
/// Holds one level's result (level, score and piggyCoins), written by toJSON and read back by
/// fromJSON under the same three key names.
/// </summary>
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
