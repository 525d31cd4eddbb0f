/// <summary>
/// Configures the shared timer-fruit feature as a blue timer named Timer6. setConfig runs before
/// base.init, which builds the template from this colour.
/// </summary>
public class TimerFruit6Feature : TimerFruitFeature
{
    public const string FeatureName = "Timer6";
    public const string LevelInfoField = "timer6";

    public TimerFruit6Feature() { }

    //////////////
    /// Feature //
    //////////////
    public override void init()
    {
        TimerFruitConfig config = new TimerFruitConfig();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.fruitColor = StandartFruitColor.Blue;

        setConfig(config);

        base.init();
    }
}
