/// <summary>
/// Configures a violet ColorBetonBaseFeature through a config from createConfig carrying its name,
/// level info field and CustomCreate. CustomCreate passes the static betonColor shared by all
/// instances, which holds 0 until init, after base.init, sets Violet.
/// </summary>
public class VioletBetonFeature : ColorBetonBaseFeature
{
	public VioletBetonFeature() : base(getConfig())
	{
	}

	public override void init()
	{
		base.init();
		betonColor = StandartFruitColor.Violet;
	}

	private static StandartLayers.Config getConfig()
	{
		StandartLayers.Config config = createConfig();
		config.featureName = "VioletBeton";
		config.levelInfoField = "violetBeton";
		config.algorithmCreator = CustomCreate;
		return config;
	}

	private static AlgorithmExtension CustomCreate(StandartLayers.Config config)
	{
		return new ColorBeton_AlgorithmExtension(config, betonColor);
	}

	public const string FeatureName = "VioletBeton";

	public const string LevelInfoField = "violetBeton";

	private static int betonColor = 0;
}
