/// <summary>
/// Configures a green ColorBetonBaseFeature: getConfig starts from createConfig, sets the feature
/// name, level info field and CustomCreate as algorithmCreator. CustomCreate passes the static
/// betonColor, which stays 0 until init has run after base.init.
/// </summary>
public class GreenBetonFeature : ColorBetonBaseFeature
{
	public GreenBetonFeature() : base(getConfig())
	{
	}

	public override void init()
	{
		base.init();
		betonColor = StandartFruitColor.Green;
	}

	private static StandartLayers.Config getConfig()
	{
		StandartLayers.Config config = createConfig();
		config.featureName = "GreenBeton";
		config.levelInfoField = "greenBeton";
		config.algorithmCreator = CustomCreate;
		return config;
	}

	private static AlgorithmExtension CustomCreate(StandartLayers.Config config)
	{
		return new ColorBeton_AlgorithmExtension(config, betonColor);
	}

	public const string FeatureName = "GreenBeton";

	public const string LevelInfoField = "greenBeton";

	private static int betonColor = 0;
}
