/*
 * Defines the chocolate maker as a top layer with no task and no detonation that blocks movement
 * and ignores neighbouring detonations. An extra level reader enables the Chocolate feature for
 * any level whose info carries this layer, so the maker extension has a chocolate extension to
 * register with.
 */
using System.Collections.Generic;

public class ChocolateMakerFeature : StandartLayers
{
	public ChocolateMakerFeature() : base(getConfig())
	{
	}

	private static AlgorithmExtension CustomCreate(StandartLayers.Config config)
	{
		return new ChocolateMaker_AlgorithmExtension(config);
	}

	private static StandartLayers.Config getConfig()
	{
		StandartLayers.Config config = new StandartLayers.Config();
		config.aimInfo = null;
		config.featureName = "ChocolateMaker";
		config.levelInfoField = "chocolateMaker";
		config.drawOrder = 400;
		config.noDetonation = true;
		LayerInfo layerInfo = new LayerInfo();
		layerInfo.allowFruitBelow = false;
		layerInfo.blockDetonation = true;
		layerInfo.blockMovement = true;
		layerInfo.isTopLayer = true;
		layerInfo.allowNeigboorDetonation = false;
		config.layerInfo = layerInfo;
		config.algorithmCreator = CustomCreate;
		return config;
	}

	private void readChocolateMaker(LevelInfo self, JSONObject level_info)
	{
		// Only levels that carry maker data pull in Chocolate; other levels are left unchanged.
		if (self.hasExtensionInfo(config.levelInfoId))
		{
			FeatureManager.Instance.enableFeature(self, "Chocolate");
		}
	}

	public override List<LevelReader> getLevelReaders()
	{
		List<LevelReader> levelReaders = base.getLevelReaders();
		// Added after the base readers, keeping all of them.
		levelReaders.Add(readChocolateMaker);
		return levelReaders;
	}

	public const string FeatureName = "ChocolateMaker";

	public const string LevelInfoField = "chocolateMaker";
}
