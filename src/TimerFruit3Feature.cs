/// <summary>
/// Configures the shared timer-fruit feature as a violet timer named Timer3. setConfig runs before
/// base.init, which builds the template from this colour.
/// </summary>
public class TimerFruit3Feature : TimerFruitFeature
{
    public const string FeatureName = "Timer3";
    public const string LevelInfoField = "timer3";

    public TimerFruit3Feature() { }

    //////////////
    /// Feature //
    //////////////
    public override void init()
    {
        TimerFruitConfig config = new TimerFruitConfig();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.fruitColor = StandartFruitColor.Violet;

        setConfig(config);

        base.init();
    }
}
