/*
 * An auto-created fruit feature tied to a layer. Levels with its level info also get the named
 * layer feature enabled, and they receive an extra FruitLayer_AlgorithmExtension built from the
 * layer-aware config.
 */
using System.Collections.Generic;

public class FruitLayerFeature : AutoCreateFruitsFeature
{
	public class FLConfig : AutoCreateFruitsFeature.Config
	{
		public int layerId;
		public int layerExtensionId;
		public string layerFeatureId;
		public CustomFruit_Config fruitConfig;
		public int maxLayers = 1;
	}
	protected FLConfig fl_config;

	/// <summary>
	/// Keeps a typed copy before the base stores the config; a config of another type leaves
	/// fl_config null.
	/// </summary>
	protected override void setConfig(AutoCreateFruitsFeature.Config newConfig)
	{
		fl_config = newConfig as FLConfig;
		base.setConfig(newConfig);
	}

	void readLevelInfo(LevelInfo self, JSONObject level_info) {
		if (self.hasExtensionInfo(config.levelInfoId)) {
			FeatureManager.Instance.enableFeature(self, fl_config.layerFeatureId);
		}
	}
	
	public override List<LevelReader> getLevelReaders() {
		var list = base.getLevelReaders();
		list.Add(readLevelInfo);
		return list;
	}
	
	/// <summary>
	/// A null base list is replaced so that the layer extension can still be added.
	/// </summary>
	public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level) {
		var list = base.getAlgorithmExtensions(level);
		if (level.hasExtensionInfo(config.levelInfoId)) {
			if (list == null) {
				list = new List<AlgorithmExtension>();
			}
			list.Add(new FruitLayer_AlgorithmExtension(fl_config));
		}
		return list;
	}
}
