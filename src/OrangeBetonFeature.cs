/// <summary>
/// Configures an orange ColorBetonBaseFeature: the constructor hands base a config from
/// createConfig with name, level info field and CustomCreate set. CustomCreate reads the shared
/// static betonColor, which is 0 until init assigns Orange.
/// </summary>
public class OrangeBetonFeature : ColorBetonBaseFeature
{
	public OrangeBetonFeature() : base(getConfig())
	{
	}

	public override void init()
	{
		base.init();
		betonColor = StandartFruitColor.Orange;
	}

	private static StandartLayers.Config getConfig()
	{
		StandartLayers.Config config = createConfig();
		config.featureName = "OrangeBeton";
		config.levelInfoField = "orangeBeton";
		config.algorithmCreator = CustomCreate;
		return config;
	}

	private static AlgorithmExtension CustomCreate(StandartLayers.Config config)
	{
		return new ColorBeton_AlgorithmExtension(config, betonColor);
	}

	public const string FeatureName = "OrangeBeton";

	public const string LevelInfoField = "orangeBeton";

	private static int betonColor = 0;
}
