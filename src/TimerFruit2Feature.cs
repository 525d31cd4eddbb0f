/// <summary>
/// Configures the shared timer-fruit feature as a yellow timer named Timer2. setConfig runs before
/// base.init, which builds the template from this colour.
/// </summary>
public class TimerFruit2Feature : TimerFruitFeature
{
    public const string FeatureName = "Timer2";
    public const string LevelInfoField = "timer2";

    public TimerFruit2Feature() { }

    //////////////
    /// Feature //
    //////////////
    public override void init()
    {
        TimerFruitConfig config = new TimerFruitConfig();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.fruitColor = StandartFruitColor.Yellow;

        setConfig(config);

        base.init();
    }
}
