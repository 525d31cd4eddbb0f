/// <summary>
/// Configures the shared chameleon feature as Chameleon2 with the colour pair red and green.
/// setConfig stores this config before base.init runs, so the base works from it.
/// </summary>
public class Chameleon2Feature : ChameleonFeature
{
    public const string FeatureName = "Chameleon2";
    public const string LevelInfoField = "chameleon2";
    public const string FruitTypeName = "Chameleon2";

    public Chameleon2Feature() { }

    ///////////////////
    // Feature Class //
    ///////////////////

    public override void init()
    {
        ChameleonConfig config = new ChameleonConfig();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.fruitColorA = StandartFruitColor.Red;
        config.fruitColorB = StandartFruitColor.Green;
        config.fruitTypeName = FruitTypeName;

        setConfig(config);

        base.init();
    }
}
