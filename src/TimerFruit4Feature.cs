/// <summary>
/// Configures the shared timer-fruit feature as an orange timer named Timer4. setConfig runs before
/// base.init, which builds the template from this colour.
/// </summary>
public class TimerFruit4Feature : TimerFruitFeature
{
    public const string FeatureName = "Timer4";
    public const string LevelInfoField = "timer4";

    public TimerFruit4Feature() { }

    //////////////
    /// Feature //
    //////////////
    public override void init()
    {
        TimerFruitConfig config = new TimerFruitConfig();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.fruitColor = StandartFruitColor.Orange;

        setConfig(config);

        base.init();
    }
}
