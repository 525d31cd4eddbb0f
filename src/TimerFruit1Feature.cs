/// <summary>
/// Configures the shared timer-fruit feature as a green timer named Timer1. setConfig runs before
/// base.init, which builds the template from this colour.
/// </summary>
public class TimerFruit1Feature : TimerFruitFeature
{
    public const string FeatureName = "Timer1";
    public const string LevelInfoField = "timer1";
    
    public TimerFruit1Feature() { }

    //////////////
    /// Feature //
    //////////////
    public override void init()
    {
        TimerFruitConfig config = new TimerFruitConfig();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.fruitColor = StandartFruitColor.Green;

        setConfig(config);

        base.init();
    }
}
