/*
 * Adds a multi-cell cake layer that, once its last layer is gone, spreads detonation to the twelve
 * cells around its 2x2 block. MultiCakeFeature builds the config with layerScale 2 and sets
 * algorithmCreator to CustomCreate, so a MultiCake_AlgorithmExtension is made for it. That
 * extension's onMultiLayerRemoved hook checks the remaining layer count and passes each
 * surrounding point, with the same delay, to the detonation calculation.
 */
using UnityEngine;


public class MultiCake_AlgorithmExtension : Layers_AlgorithmExtension {

    /// <summary>
    /// These are offsets from the anchor points[0]. They trace the ring around the block covering x
    /// 0..1 and y 0..-1; for example, anchor (3,5) yields (2,6) through (5,3).
    /// </summary>
    private static readonly Point[] CakeDetonate = new Point[] {
        new Point(-1, +1),
        new Point(+0, +1),
        new Point(+1, +1),
        new Point(+2, +1),

        new Point(-1, +0),
        new Point(+2, +0),

        new Point(-1, -1),
        new Point(+2, -1),


        new Point(-1, -2),
        new Point(+0, -2),
        new Point(+1, -2),
        new Point(+2, -2),
    };

    public MultiCake_AlgorithmExtension(StandartLayers.Config config) : base(config) {}
    

    protected override void onMultiLayerRemoved(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor, MultiLayer layer) {

        // The spread happens only when layers reaches 0; a removal that leaves layers above 0
        // spreads nothing.
        if (layer.layers == 0) {
            foreach (var plus in CakeDetonate) {
                // Ring points are not clipped to the table here, so points outside it are passed
                // on as they are.
                var zero = new Point(layer.points[0].x + plus.x, layer.points[0].y + plus.y);

                core.calculateDetonation.processFigurePoint(info, zero, delay);
            }
        }

    }

}


public class MultiCakeFeature : StandartLayers {
    public const string FeatureName = "MultiCake";
    public const string LevelInfoField = "multiCake";

    public static int AlgorithmExtensionId = 0;

    public MultiCakeFeature() : base(getConfig()) { }

    public override void init() {
        base.init();
        AlgorithmExtensionId = config.extensionId;
    }

    static private AlgorithmExtension CustomCreate(StandartLayers.Config config) {
        return new MultiCake_AlgorithmExtension(config);
    }


    static private StandartLayers.Config getConfig() {
        var c = new StandartLayers.Config() {
            aimInfo = null,
            featureName = FeatureName,
            levelInfoField = LevelInfoField,
            drawOrder = 400,
        };

        var layer = new LayerInfo() {
            allowFruitBelow = false,
            blockDetonation = true,
            blockMovement = true,
            isTopLayer = true,
            allowNeigboorDetonation = true,
            solverScoreCreate = -0.05f,
            solverScoreRemove = 0.4f,
            isMultiLayer = true,
        };

        c.removeTemplate = new Layers_DetonationInfo()
        {
            showDetonationEffect = true,
            showNewImmediate = false
        };

        c.removeDuration = 300;

        c.layerInfo = layer;
        c.layerScale = 2f;
        c.algorithmCreator = CustomCreate;

        return c;
    }

}
