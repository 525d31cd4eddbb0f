/*
 * When a custom fruit detonates, adds one level of the configured layer to its cell unless the
 * cell already holds maxLayers, working through the layer extension found at init.
 */
using UnityEngine;

public class FruitLayer_AlgorithmExtension : CustomFruit_AlgorithmExtension
{
	readonly FruitLayerFeature.FLConfig fl_config;
	readonly int layer_id;
	readonly int max_layer;
	Layers_AlgorithmExtension layer_extension;

	public FruitLayer_AlgorithmExtension(FruitLayerFeature.FLConfig config) : base(config.fruitConfig) {
		fl_config = config;
		layer_id = fl_config.layerId;
		max_layer = fl_config.maxLayers;
	}
	
	public override void init() {
		base.init();
		layer_extension = algorithm.getExtension<Layers_AlgorithmExtension>(fl_config.layerExtensionId);
	}

    protected override bool onFruitDetonated(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor) {
        // Example: with maxLayers 1, a bare cell gains a layer, while a cell already at 1 is left
        // alone.
        if (cell.getLayer(layer_id) < max_layer) {
            layer_extension.addLayerSinglePoint(delay, info, point, cell, 1, false, true);
        }
		return true;	// we do not handle it actually
    }
}
