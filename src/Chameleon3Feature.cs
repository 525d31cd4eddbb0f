/// <summary>
/// Configures the shared chameleon feature as Chameleon3 with the colour pair violet and orange.
/// The config is stored through setConfig before base.init runs, because the base init follows this
/// config.
/// </summary>
public class Chameleon3Feature : ChameleonFeature
{
    public const string FeatureName = "Chameleon3";
    public const string LevelInfoField = "chameleon3";
    public const string FruitTypeName = "Chameleon3";

    public Chameleon3Feature() { }

    ///////////////////
    // Feature Class //
    ///////////////////

    public override void init()
    {
        ChameleonConfig config = new ChameleonConfig();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.fruitColorA = StandartFruitColor.Violet;
        config.fruitColorB = StandartFruitColor.Orange;
        config.fruitTypeName = FruitTypeName;

        setConfig(config);

        base.init();
    }
}
