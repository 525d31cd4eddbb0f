/*
 * Configures a single-cell top layer that blocks both movement and detonation, allows fruit below
 * and can still be hit by detonations in neighbouring cells. The config goes to the StandartLayers
 * base, and init records the assigned extension id.
 */
using UnityEngine;

public class GumFeature : StandartLayers {
    public const string FeatureName = "Gum";
    public const string LevelInfoField = "gum";

    public static int AlgorithmExtensionId = 0;

    public GumFeature() : base(getConfig()) { }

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
        // Unlike Grate, Gum blocks detonation, yet it stays reachable through
        // allowNeigboorDetonation.
        layer.blockDetonation = true;
        layer.blockMovement = true;
        layer.isTopLayer = true;
        layer.isBottomLayer = false;
        layer.allowNeigboorDetonation = true;
        layer.solverScoreCreate = 0;
        // The solver gives 0.4 for removal, the lowest of the single-cell top layers here.
        layer.solverScoreRemove = 0.4f;

        c.removeTemplate = new Layers_DetonationInfo();
        c.removeTemplate.showDetonationEffect = true;
        c.removeTemplate.showNewImmediate = false;
        c.removeDuration = 300;
        c.removeScore = 50;

        c.layerInfo = layer;

        return c;
    }

}
