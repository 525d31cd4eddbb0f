/// <summary>
/// Defines chocolate as a top layer that counts toward the level task, blocks fruit movement and
/// detonation, and can be cleared by neighbouring detonations; its spreading logic lives in
/// Chocolate_AlgorithmExtension.
/// </summary>
public class ChocolateFeature : StandartLayers
{
	public ChocolateFeature() : base(getConfig())
	{
	}

	public override void init()
	{
		base.init();
		// Publishes the extension id in a static field; ChocolateMaker_AlgorithmExtension uses it
		// to fetch this feature's extension, so this init must run before that lookup.
		AlgorithmExtensionId = config.extensionId;
	}

	private static AlgorithmExtension CustomCreate(StandartLayers.Config config)
	{
		return new Chocolate_AlgorithmExtension(config);
	}

	private static StandartLayers.Config getConfig()
	{
		StandartLayers.Config config = new StandartLayers.Config();
		config.aimInfo = FeatureManager.Instance.getTaskTypeByName("Chocolate");
		config.featureName = "Chocolate";
		config.levelInfoField = "chocolate";
		config.drawOrder = 400;
		LayerInfo layerInfo = new LayerInfo();
		layerInfo.allowFruitBelow = false;
		layerInfo.blockDetonation = true;
		layerInfo.blockMovement = true;
		layerInfo.isTopLayer = true;
		layerInfo.allowNeigboorDetonation = true;
		layerInfo.solverScoreCreate = -3f;
		layerInfo.solverScoreRemove = 1f;
		Layers_DetonationInfo layers_DetonationInfo = new Layers_DetonationInfo();
		layers_DetonationInfo.showDetonationEffect = true;
		layers_DetonationInfo.showNewImmediate = false;
		config.removeTemplate = layers_DetonationInfo;
		config.removeDuration = 300;
		config.removeScore = 50;
		config.layerInfo = layerInfo;
		config.algorithmCreator = CustomCreate;
		return config;
	}

	/// <summary>
	/// Stays 0 until init runs.
	/// </summary>
	public static int AlgorithmExtensionId = 0;

	public const string FeatureName = "Chocolate";

	public const string LevelInfoField = "chocolate";
}
