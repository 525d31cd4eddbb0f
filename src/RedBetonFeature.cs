/// <summary>
/// Configures a red ColorBetonBaseFeature: getConfig fills a createConfig result with name, level
/// info field and CustomCreate. The extension CustomCreate builds gets whatever static betonColor
/// holds then, which is 0 before init sets Red.
/// </summary>
public class RedBetonFeature : ColorBetonBaseFeature
{
	public RedBetonFeature() : base(getConfig())
	{
	}

	public override void init()
	{
		base.init();
		betonColor = StandartFruitColor.Red;
	}

	private static StandartLayers.Config getConfig()
	{
		StandartLayers.Config config = createConfig();
		config.featureName = "RedBeton";
		config.levelInfoField = "redBeton";
		config.algorithmCreator = CustomCreate;
		return config;
	}

	private static AlgorithmExtension CustomCreate(StandartLayers.Config config)
	{
		return new ColorBeton_AlgorithmExtension(config, betonColor);
	}

	public const string FeatureName = "RedBeton";

	public const string LevelInfoField = "redBeton";

	private static int betonColor = 0;
}
