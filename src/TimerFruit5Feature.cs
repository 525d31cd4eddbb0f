/// <summary>
/// Configures the shared timer-fruit feature as a red timer named Timer5. setConfig runs before
/// base.init, which builds the template from this colour.
/// </summary>
public class TimerFruit5Feature : TimerFruitFeature
{
    public const string FeatureName = "Timer5";
    public const string LevelInfoField = "timer5";

    public TimerFruit5Feature() { }

    //////////////
    /// Feature //
    //////////////
    public override void init()
    {
        TimerFruitConfig config = new TimerFruitConfig();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.fruitColor = StandartFruitColor.Red;

        setConfig(config);

        base.init();
    }
}
