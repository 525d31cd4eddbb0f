/// <summary>
/// Configures the shared chameleon feature as Chameleon1 with the colour pair blue and orange. The
/// config is stored through setConfig before base.init runs, because the base init follows this
/// config.
/// </summary>
public class Chameleon1Feature : ChameleonFeature
{
    public const string FeatureName = "Chameleon1";
    public const string LevelInfoField = "chameleon1";
    public const string FruitTypeName = "Chameleon1";

    public Chameleon1Feature() { }

    ///////////////////
    // Feature Class //
    ///////////////////
    
    public override void init()
    {
        ChameleonConfig config = new ChameleonConfig();
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.fruitColorA = StandartFruitColor.Blue;
        config.fruitColorB = StandartFruitColor.Orange;
        config.fruitTypeName = FruitTypeName;

        setConfig(config);

        base.init();
    }
}
