/// <summary>
/// Defines the blue beton layer: it takes the shared beton setup from createConfig, gives it its
/// own name and level field, and builds a ColorBeton_AlgorithmExtension for it.
/// </summary>
public class BlueBetonFeature : ColorBetonBaseFeature
{
	public BlueBetonFeature() : base(getConfig())
	{
	}

	public override void init()
	{
		base.init();
		betonColor = StandartFruitColor.Blue;
	}

	private static StandartLayers.Config getConfig()
	{
		StandartLayers.Config config = createConfig();
		config.featureName = "BlueBeton";
		config.levelInfoField = "blueBeton";
		config.algorithmCreator = CustomCreate;
		return config;
	}

	private static AlgorithmExtension CustomCreate(StandartLayers.Config config)
	{
		// Reads the static betonColor when called, so an extension built before init runs gets 0
		// rather than the blue color.
		return new ColorBeton_AlgorithmExtension(config, betonColor);
	}

	public const string FeatureName = "BlueBeton";

	public const string LevelInfoField = "blueBeton";

	private static int betonColor = 0;
}
