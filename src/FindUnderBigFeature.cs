/// <summary>
/// Defines big hidden objects that count toward the level task: multi-cell bottom layers that
/// rotate with the table, are treated as one piece, score 250 on removal and are drawn at a scale
/// chosen per layer value. Its extension receives the cover layer id, so an object is removed only
/// once no cover is left over it.
/// </summary>
public class FindUnderBigFeature : StandartLayers
{
	public FindUnderBigFeature() : base(getConfig())
	{
	}

	public override void init()
	{
		base.init();
		AlgorithmExtensionId = config.extensionId;
	}

	private static AlgorithmExtension CustomCreate(StandartLayers.Config config)
	{
		// Reads FindUnderBigCoverLayerFeature.LayerId when called; it is 0 if that feature has not
		// run init yet.
		return new FindUnderBig_AlgorithmExtension(config, FindUnderBigCoverLayerFeature.LayerId);
	}

	private static StandartLayers.Config getConfig()
	{
		StandartLayers.Config config = new StandartLayers.Config();
		config.aimInfo = FeatureManager.Instance.getTaskTypeByName("FindUnderBig");
		config.featureName = "FindUnderBig";
		config.levelInfoField = "findUnderBig";
		config.drawOrder = 200;
		config.rotateWithTable = true;
		LayerInfo layerInfo = new LayerInfo();
		layerInfo.allowFruitBelow = true;
		layerInfo.blockDetonation = false;
		layerInfo.blockMovement = false;
		layerInfo.isTopLayer = false;
		layerInfo.isBottomLayer = true;
		layerInfo.allowNeigboorDetonation = false;
		layerInfo.solverScoreCreate = 0f;
		layerInfo.solverScoreRemove = 5f;
		layerInfo.isMultiLayer = true;
		layerInfo.isMultiLayerTreatedAsSingle = true;
		Layers_DetonationInfo layers_DetonationInfo = new Layers_DetonationInfo();
		layers_DetonationInfo.showDetonationEffect = true;
		layers_DetonationInfo.showNewImmediate = false;
		config.removeTemplate = layers_DetonationInfo;
		config.removeDuration = 300;
		config.removeScore = 250;
		config.layerInfo = layerInfo;
		// Adds 500 to the delay of detonations of this layer.
		config.detonationAdditionalDelay = 500;
		config.layerScale = 2f;
		StandartLayers.Config config2 = config;
		System.Collections.Generic.List<float> list = new System.Collections.Generic.List<float>();
		
		// Scale entries for indices 0 to 4: 0, 2, 2, 3, 3; for example, index 3 maps to scale 3.
		list.Add(0f);
		list.Add(2f);
		list.Add(2f);
		list.Add(3f);
		list.Add(3f);
		
		config2.layerScaleByLayer = list;
		config.algorithmCreator = CustomCreate;
		return config;
	}

	public static int AlgorithmExtensionId = 0;

	public const string FeatureName = "FindUnderBig";

	public const string LevelInfoField = "findUnderBig";
}
