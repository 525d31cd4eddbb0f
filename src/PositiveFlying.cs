/*
 * Configures a flying top layer that, when it starts flying from a cell, sends a detonation to
 * that point with the given delay. It may fly to any non-null showable cell. The feature sets
 * algorithmCreator to CustomCreate so that this extension is built, and init copies the assigned
 * extension id.
 */
using UnityEngine;

public class PositiveFlying_AlgorithmExtension : FlyingLayer_AlgorithmExtension {

    public PositiveFlying_AlgorithmExtension(StandartLayers.Config config) : base(config) {}

    protected override bool canFlyToCell(Cell cell) {
        // The null check comes first, so a missing cell is never read; any showable cell
        // qualifies, whether or not it holds fruit.
        return cell != null && cell.showable;
    }

    protected override void onLayerStartingFlying(int delay, FigureDetonation info, Point point, Cell cell) {
        // The starting point is handed to the detonation calculation, unlike NegativeFlying, which
        // applies a replacement there instead.
        core.calculateDetonation.processFigurePoint(info, point, delay);
    }
}

public class PositiveFlyingFeature : FlyingLayerFeature {
    public const string FeatureName = "PositiveFlying";
    public const string LevelInfoField = "positiveFlying";

    public static int AlgorithmExtensionId = 0;

    public PositiveFlyingFeature() : base(getConfig()) { }

    public override void init() {
        base.init();
        AlgorithmExtensionId = config.extensionId;
    }

    static private AlgorithmExtension CustomCreate(StandartLayers.Config config) {
        return new PositiveFlying_AlgorithmExtension(config);
    }

    static private FlyingLayerFeature.FlyConfig getConfig() {
        var c = new FlyingLayerFeature.FlyConfig();
        c.aimInfo = null;
        c.featureName = FeatureName;
        c.levelInfoField = LevelInfoField;
        c.drawOrder = 400;

        var layer = new LayerInfo();
        layer.allowFruitBelow = true;
        layer.blockDetonation = true;
        layer.blockMovement = true;
        layer.isTopLayer = true;
        layer.allowNeigboorDetonation = false;

        c.removeTemplate = new Layers_DetonationInfo();
        c.removeTemplate.showDetonationEffect = false;
        c.removeTemplate.showNewImmediate = true;
        // A remove duration of 1 with no detonation effect makes the removal effectively instant.
        c.removeDuration = 1;
        c.removeScore = 0;

        c.layerInfo = layer;

        // Without this, the base would not create PositiveFlying_AlgorithmExtension, and neither
        // override above would take effect.
        c.algorithmCreator = CustomCreate;

        c.noDetonation = true;

        return c;
    }

}
