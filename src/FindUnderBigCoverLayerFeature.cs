/// <summary>
/// Defines the cover layer over find-under-big objects: a bottom layer that leaves fruit, movement
/// and detonation free and passes detonations on. It publishes its layer id in a static field so
/// FindUnderBigFeature can hand it to its extension.
/// </summary>
public class FindUnderBigCoverLayerFeature : StandartLayers
{
	public FindUnderBigCoverLayerFeature() : base(getConfig())
	{
	}

	private static StandartLayers.Config getConfig()
	{
		StandartLayers.Config config = new StandartLayers.Config();
		config.aimInfo = null;
		config.featureName = "FindUnderBigCover";
		config.levelInfoField = "findUnderBigCover";
		config.drawOrder = 250;
		LayerInfo layerInfo = new LayerInfo();
		layerInfo.allowFruitBelow = true;
		layerInfo.blockDetonation = false;
		layerInfo.blockMovement = false;
		layerInfo.isTopLayer = false;
		layerInfo.isBottomLayer = true;
		layerInfo.allowNeigboorDetonation = false;
		layerInfo.shouldPropagateDetonation = true;
		layerInfo.solverScoreCreate = 0f;
		layerInfo.solverScoreRemove = 1f;
		Layers_DetonationInfo layers_DetonationInfo = new Layers_DetonationInfo();
		layers_DetonationInfo.showDetonationEffect = true;
		layers_DetonationInfo.showNewImmediate = true;
		config.removeTemplate = layers_DetonationInfo;
		config.removeDuration = 300;
		config.removeScore = 50;
		config.layerInfo = layerInfo;
		return config;
	}

	public override void init()
	{
		base.init();
		// LayerId stays 0 until this runs; FindUnderBigFeature.CustomCreate reads it when building
		// its extension, so this init must come first.
		LayerId = config.layerInfo.layerId;
	}

	public const string FeatureName = "FindUnderBigCover";

	public const string LevelInfoField = "findUnderBigCover";

	public static int LayerId = 0;
}
