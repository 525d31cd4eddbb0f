/// <summary>
/// Configures a yellow ColorBetonBaseFeature: getConfig sets name, level info field and
/// CustomCreate on a createConfig result. Extensions created before init has run receive betonColor
/// 0, since only init sets the static field to Yellow.
/// </summary>
public class YellowBetonFeature : ColorBetonBaseFeature
{
	public YellowBetonFeature() : base(getConfig())
	{
	}

	public override void init()
	{
		base.init();
		betonColor = StandartFruitColor.Yellow;
	}

	private static StandartLayers.Config getConfig()
	{
		StandartLayers.Config config = createConfig();
		config.featureName = "YellowBeton";
		config.levelInfoField = "yellowBeton";
		config.algorithmCreator = CustomCreate;
		return config;
	}

	private static AlgorithmExtension CustomCreate(StandartLayers.Config config)
	{
		return new ColorBeton_AlgorithmExtension(config, betonColor);
	}

	public const string FeatureName = "YellowBeton";

	public const string LevelInfoField = "yellowBeton";

	private static int betonColor = 0;
}
