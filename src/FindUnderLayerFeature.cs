/*
 * Configures a single-cell top layer that blocks movement and detonation, still allows fruit
 * beneath it and reacts to detonations in neighbouring cells. getConfig builds the config that is
 * passed to the StandartLayers base constructor, and init then copies the assigned layer id into a
 * static field.
 */
using UnityEngine;

public class FindUnderLayerFeature : StandartLayers {
    public const string FeatureName = "FindUnderLayer";
    public const string LevelInfoField = "findUnderLayer";

    /// <summary>
    /// Stays 0 until init has run, and it is shared by every instance of this feature.
    /// </summary>
    public static int LayerId = 0;

    public FindUnderLayerFeature() : base(getConfig()) { }

    static private StandartLayers.Config getConfig() {
        var c = new StandartLayers.Config();
        c.aimInfo = null;
        c.featureName = FeatureName;
        c.levelInfoField = LevelInfoField;
        c.drawOrder = 400;

        var layer = new LayerInfo();
        layer.allowFruitBelow = true;
        layer.blockDetonation = true;
        layer.blockMovement = true;
        layer.isTopLayer = true;
        layer.isBottomLayer = false;
        layer.allowNeigboorDetonation = true;
        layer.solverScoreCreate = 0;
        // Nothing is scored for creating this layer, while removing it scores 1.0.
        layer.solverScoreRemove = 1.0f;

        c.removeTemplate = new Layers_DetonationInfo();
        c.removeTemplate.showDetonationEffect = true;
        c.removeTemplate.showNewImmediate = true;
        c.removeDuration = 300;
        c.removeScore = 50;

        c.layerInfo = layer;

        return c;
    }

    public override void init() {
        base.init();
        // Read only after base.init has run, so the id assigned there is the one that gets copied.
        LayerId = config.layerInfo.layerId;
    }

}
