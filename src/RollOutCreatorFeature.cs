/*
 * Configures a blocking top layer that, unlike rock, reacts to neighbouring detonations and uses
 * its own algorithm extension. Level reading adds one step: a level that has this layer also
 * enables the RollOut feature, because the extension hands off to RollOut when the layer is
 * cleared.
 */
using System.Collections.Generic;

public class RollOutCreatorFeature : StandartLayers
{
    public const string FeatureName = "RollOutCreator";
    public const string LevelInfoField = "rollOutCreator";
    public static int AlgorithmExtensionId = 0;

    public RollOutCreatorFeature() : base(getConfig())
    {
        
    }

    public override void init()
    {
        base.init();
        AlgorithmExtensionId = config.extensionId;
    }

    private static AlgorithmExtension CustomCreate(Config config)
    {
        return new RollOutCreator_AlgorithmExtension(config);
    }

    private static Config getConfig()
    {
        Config config = new Config();
        config.aimInfo = null;
        config.featureName = FeatureName;
        config.levelInfoField = LevelInfoField;
        config.drawOrder = 400;

        LayerInfo info = new LayerInfo();
        info.allowFruitBelow = false;
        info.blockDetonation = true;
        info.blockMovement = true;
        info.isTopLayer = true;
        info.allowNeigboorDetonation = true;
        info.solverScoreCreate = -0.05f;
        info.solverScoreRemove = 0.4f;

        Layers_DetonationInfo detonation = new Layers_DetonationInfo();
        detonation.showDetonationEffect = true;
        detonation.showNewImmediate = false;

        config.removeTemplate = detonation;
        config.removeDuration = 300;
        config.removeScore = 50;
        config.layerInfo = info;
        // Replaces the default layer extension with RollOutCreator_AlgorithmExtension.
        config.algorithmCreator = CustomCreate;

        return config;
    }

    /// <summary>
    /// Runs after the base readers, since getLevelReaders appends it. It enables RollOut only when
    /// the level recorded extension data for this layer.
    /// </summary>
    private void readRollOutMaker(LevelInfo self, JSONObject level_info)
    {
        if (self.hasExtensionInfo(config.levelInfoId))
        {
            FeatureManager.Instance.enableFeature(self, "RollOut");
        }
    }

    public override List<LevelReader> getLevelReaders()
    {
        var result = base.getLevelReaders();
        result.Add(readRollOutMaker);
        return result;
    }
}
