/*
 * Configures a bottom layer under fruit that blocks neither movement nor detonation, and whose aim
 * info is looked up by feature name. init publishes both the assigned layer id and the extension
 * id in static fields.
 */
using UnityEngine;

public class HoneyFeature : StandartLayers {
    public const string FeatureName = "Honey";
    public const string LevelInfoField = "honey";

    public static int LayerId = 0;
    /// <summary>
    /// This field has no initialiser, but as a static int it still starts at 0 until init runs.
    /// </summary>
    public static int AlgorithmExtensionId;

    public HoneyFeature() : base(getConfig()) { }

    static private StandartLayers.Config getConfig() {
        var c = new StandartLayers.Config();
        // This call runs on the constructor path, so FeatureManager.Instance has to exist before a
        // HoneyFeature is constructed.
        c.aimInfo = FeatureManager.Instance.getTaskTypeByName(FeatureName);
        c.featureName = FeatureName;
        c.levelInfoField = LevelInfoField;
        // Draw order 200 puts this layer below the top layers in this document, which use 400.
        c.drawOrder = 200;

        var layer = new LayerInfo();
        layer.allowFruitBelow = true;
        layer.blockDetonation = false;
        layer.blockMovement = false;
        layer.isTopLayer = false;
        layer.isBottomLayer = true;
        layer.allowNeigboorDetonation = false;
        // Unlike Jelly, Honey carries a create score of 1.5 alongside the same 0.5 remove score.
        layer.solverScoreCreate = 1.5f;
        layer.solverScoreRemove = 0.5f;

        c.removeTemplate = new Layers_DetonationInfo();
        c.removeTemplate.showDetonationEffect = true;
        c.removeTemplate.showNewImmediate = false;
        c.removeDuration = 300;
        c.removeScore = 50;

        c.layerInfo = layer;

        return c;
    }

    public override void init() {
        base.init();
        LayerId = config.layerInfo.layerId;
        AlgorithmExtensionId = config.extensionId;
    }
}
