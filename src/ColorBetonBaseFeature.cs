/// <summary>
/// Base for the color beton features: createConfig gives the shared top-layer setup (no task,
/// blocks movement and detonation, clearable from neighbours) that each color subclass names and
/// gives a creator, and init publishes the extension id.
/// </summary>
public class ColorBetonBaseFeature : StandartLayers
{
	public ColorBetonBaseFeature(StandartLayers.Config config) : base(config)
	{
	}

	public override void init()
	{
		base.init();
		// One static shared by every color subclass, so it holds the id from whichever subclass
		// ran init last.
		AlgorithmExtensionId = config.extensionId;
	}

	public static StandartLayers.Config createConfig()
	{
		StandartLayers.Config config = new StandartLayers.Config();
		config.aimInfo = null;
		config.drawOrder = 400;
		LayerInfo layerInfo = new LayerInfo();
		layerInfo.allowFruitBelow = false;
		layerInfo.blockDetonation = true;
		layerInfo.blockMovement = true;
		layerInfo.isTopLayer = true;
		layerInfo.allowNeigboorDetonation = true;
		layerInfo.solverScoreCreate = -0.05f;
		layerInfo.solverScoreRemove = 0.4f;
		Layers_DetonationInfo layers_DetonationInfo = new Layers_DetonationInfo();
		layers_DetonationInfo.showDetonationEffect = true;
		layers_DetonationInfo.showNewImmediate = false;
		config.removeTemplate = layers_DetonationInfo;
		config.removeDuration = 300;
		config.removeScore = 50;
		config.layerInfo = layerInfo;
		return config;
	}

	public static int AlgorithmExtensionId = 0;
}
