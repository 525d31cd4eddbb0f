/*
 * Configures a single-cell top layer that blocks movement but lets detonation through, allows
 * fruit below and ignores neighbouring detonations. The config goes to the StandartLayers base,
 * and init records the assigned extension id in a static field after base.init.
 */
using UnityEngine;

public class GrateFeature : StandartLayers {
    public const string FeatureName = "Grate";
    public const string LevelInfoField = "grate";

    public static int AlgorithmExtensionId = 0;

    public GrateFeature() : base(getConfig()) { }

    public override void init() {
        base.init();
        AlgorithmExtensionId = config.extensionId;
    }

    static private StandartLayers.Config getConfig() {
        var c = new StandartLayers.Config();
        c.aimInfo = null;
        c.featureName = FeatureName;
        c.levelInfoField = LevelInfoField;
        c.drawOrder = 400;

        var layer = new LayerInfo();
        layer.allowFruitBelow = true;
        // Grate blocks only movement; detonation is not blocked, unlike Gum and FindUnderLayer.
        layer.blockDetonation = false;
        layer.blockMovement = true;
        layer.isTopLayer = true;
        layer.isBottomLayer = false;
        layer.allowNeigboorDetonation = false;
        layer.solverScoreCreate = 0;
        // At 1.4, this is the highest remove score among the single-cell layers here, compared
        // with 0.4 for Gum and 1.0 for FindUnderLayer.
        layer.solverScoreRemove = 1.4f;

        c.removeTemplate = new Layers_DetonationInfo();
        c.removeTemplate.showDetonationEffect = true;
        c.removeTemplate.showNewImmediate = false;
        c.removeDuration = 300;
        c.removeScore = 50;

        c.layerInfo = layer;

        return c;
    }

}
