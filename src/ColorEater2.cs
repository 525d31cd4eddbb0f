/*
 * Configures the color eater for color 2 as a top layer over a fruit, with no task, no removal
 * score and no detonation effect, and builds a ColorEater_AlgorithmExtension for it.
 */
using System.Collections.Generic;

public class ColorEater2 : ColorEaterFeature
{
	public ColorEater2() : base(getConfig())
	{
	}

	public override List<AlgorithmExtension> getAlgorithmExtensions(LevelInfo level)
	{
		List<AlgorithmExtension> list = base.getAlgorithmExtensions(level);
		// The base may return null; callers get an empty list instead.
		if (list == null)
		{
			list = new List<AlgorithmExtension>();
		}
		return list;
	}

	private static AlgorithmExtension CustomCreate(StandartLayers.Config config)
	{
		return new ColorEater_AlgorithmExtension(config);
	}

	private static ColorEaterFeature.ColorEaterConfig getConfig()
	{
		ColorEaterFeature.ColorEaterConfig colorEaterConfig = new ColorEaterFeature.ColorEaterConfig();
		colorEaterConfig.aimInfo = null;
		// Color index handed to ColorEaterFeature; it matches the class's numeric suffix.
		colorEaterConfig._color = 2;
		colorEaterConfig.featureName = "ColorEater2";
		colorEaterConfig.levelInfoField = "colorEater2";
		colorEaterConfig.drawOrder = 400;
		LayerInfo layerInfo = new LayerInfo();
		layerInfo.allowFruitBelow = true;
		layerInfo.blockDetonation = true;
		layerInfo.blockMovement = true;
		layerInfo.isTopLayer = true;
		// Neighbouring detonations do not clear this layer.
		layerInfo.allowNeigboorDetonation = false;
		Layers_DetonationInfo layers_DetonationInfo = new Layers_DetonationInfo();
		layers_DetonationInfo.showDetonationEffect = false;
		// Replacement shows at once, without a detonation effect.
		layers_DetonationInfo.showNewImmediate = true;
		colorEaterConfig.removeTemplate = layers_DetonationInfo;
		colorEaterConfig.removeScore = 0;
		colorEaterConfig.layerInfo = layerInfo;
		colorEaterConfig.algorithmCreator = CustomCreate;
		return colorEaterConfig;
	}

	public const string FeatureName = "ColorEater2";

	public const string LevelInfoField = "colorEater2";
}
