/*
 * Handles one configured layer type for the match-3 algorithm, either as a count per cell or as a
 * MultiLayer shared by several cells. init resolves the core and swipe-combo extensions, so it
 * must run before any layer call. Depending on config, detonateLayer is offered as a top and/or
 * bottom layer calculator. Each hit removes one layer unless neighbour rules, noDetonation or a
 * virtual hook blocks it. Each removal queues a state change carrying a Layers_DetonationInfo
 * cloned from the config template. It also tells the solver the layer delta and reports the aim
 * when the layer is gone; subclasses react through the no-op hooks at the end.
 */
using System.Collections.Generic;

public class Layers_DetonationInfo {
	public int layerId;
	public int layerDiff;
	public bool showNewImmediate;
	/// <summary>
	/// Defaults to true and is copied by clone.
	/// </summary>
	public bool showDetonationEffect = true;

	/// <summary>
	/// Set only by the multi-layer removal path; clone leaves it null.
	/// </summary>
	public MultiLayer multiLayer;

	public Layers_DetonationInfo() {
	}

	/// <summary>
	/// Copies only the two display flags from this template and takes the layer id and signed
	/// change from the arguments.
	/// </summary>
	public Layers_DetonationInfo clone(int layer_id, int layer_diff) {
		Layers_DetonationInfo result = new Layers_DetonationInfo();
		result.layerId = layer_id;
		result.layerDiff = layer_diff;
		result.showNewImmediate = showNewImmediate;
		result.showDetonationEffect = showDetonationEffect;
		return result;
	}
}

public class Layers_AlgorithmExtension : AlgorithmExtension {
	public ShuffleMatch3Core core;
	public DefaultSwipeCombos standartCombinations;
	public StandartLayers.Config config;

	/// <summary>
	/// When false, a neighbour hit only calls the under-detonation hook and removes nothing.
	/// </summary>
	readonly bool allowNeighboorDetonation;
	readonly bool noDetonation;
	public readonly LayerInfo rules;
	protected readonly AimInfo aim;

	/// <summary>
	/// Chooses the path: the single-layer methods return early when true, and the multi-layer ones
	/// when false.
	/// </summary>
	readonly bool isMultiLayer;
	readonly bool isMultiLayerTreatedAsSingle;
	readonly bool shouldPropagateDetonation;

	/// <summary>
	/// Only copies config values; core and standartCombinations stay null until init.
	/// </summary>
	public Layers_AlgorithmExtension(StandartLayers.Config config) {
		this.config = config;
		this.isMultiLayer = this.config.layerInfo.isMultiLayer;
		this.isMultiLayerTreatedAsSingle = this.config.layerInfo.isMultiLayerTreatedAsSingle;
		allowNeighboorDetonation = config.layerInfo.allowNeigboorDetonation;
		shouldPropagateDetonation = config.layerInfo.shouldPropagateDetonation;
		noDetonation = config.noDetonation;
		rules = config.layerInfo;
		aim = config.aimInfo;
	}

	public override void init() {
		core = algorithm.getExtension<ShuffleMatch3Core>(ShuffleMatch3Core.ID);
		standartCombinations = algorithm.getExtension<DefaultSwipeCombos>(DefaultSwipeCombos.ID);
	}

	public override List<AnimationExtension> getAnimationExtensions() {
		List<AnimationExtension> result = new List<AnimationExtension>();
		result.Add(new Layers_BasicAnimationExtension(config));
		return result;
	}

	/// <summary>
	/// Returns null when the cell has no layer. Otherwise it removes layers_diff, queues a remove
	/// animation with the negative change, and reports the aim only when the old count minus
	/// layers_diff is exactly 0. For example, a count of 1 hit once gives 0 and is reported, while
	/// a count of 2 gives 1 and is not.
	/// </summary>
	LayerDetonationResult removeLayerIternal(int delay, FigureDetonation info, Point point, Cell cell, int layers_diff) {
		if (isMultiLayer) {
			return null;
		}
		delay += config.detonationAdditionalDelay;

		var old_layer = cell.getLayer(rules.layerId);
		if (old_layer > 0) {

			cell.removeLayerQuantity(rules.layerId, layers_diff);

			Layers_DetonationInfo detonation_info = config.removeTemplate.clone(rules.layerId, -layers_diff);

			StateChange layerModificator = StateChange.create(config.StateRemoveLayer, point, config.removeDuration, delay, 0, detonation_info);
			info.addAnimationAction(point, layerModificator);

			var new_layer = old_layer - layers_diff;
			if (new_layer == 0 && aim != null) {
				core.aims.onAimIsCollected(delay, info, point, aim.taskType, 0);
			}

			LayerDetonationResult result = new LayerDetonationResult(rules.layerId);
			if (shouldPropagateDetonation) {
				result.allowPropagation = true;
			}
			return result;
		}
		return null;
	}

	/// <summary>
	/// Returns null when the cell has no MultiLayer or it is already at 0. Otherwise the count is
	/// lowered and clamped at 0, and every listed point gets a remove animation. Once the count
	/// reaches 0, the layer is destroyed on every listed cell and on this one.
	/// </summary>
	LayerDetonationResult removeMultiLayerIternal(int delay, FigureDetonation info, Point point, Cell cell, int layers_diff) {
		if (!isMultiLayer) {
			return null;
		}
		delay += config.detonationAdditionalDelay;

		var multi_layer = cell.getMultiLayer(rules.layerId);
		if (multi_layer != null) {
			if (multi_layer.layers == 0) {
				return null;
			}
			if (isMultiLayerTreatedAsSingle) {
				// Treated as single, one hit clears everything: 3 layers give layers_diff 3 and
				// leave 0.
				layers_diff = multi_layer.layers;
			}

			multi_layer.layers -= layers_diff;
			if (multi_layer.layers < 0) {
				multi_layer.layers = 0;
			}

			Layers_DetonationInfo detonation_info = config.removeTemplate.clone(rules.layerId, -layers_diff);
			detonation_info.multiLayer = multi_layer;

			StateChange layerModificator = StateChange.create(config.StateRemoveMultiLayer, point, config.removeDuration, delay, 0, detonation_info);
			info.addAnimationAction(point, layerModificator);

			// Index 0 is skipped; the other points get the same state without detonation info.
			for (int i = 1; i < multi_layer.points.Count; i++) {
				var p = multi_layer.points[i];
				StateChange layerModificator2 = StateChange.create(config.StateRemoveMultiLayer, p, config.removeDuration, delay, 0);
				info.addAnimationAction(p, layerModificator2);
			}

			var new_layer = multi_layer.layers;
			if (new_layer == 0) {
				// remove layer from cells

				foreach (var p in multi_layer.points) {
					var c = algorithm.table.getCell(p);
					if (c != null) {
						c.destroyMultiLayer(rules.layerId);
					}
				}

				// The hit cell is cleared too, even if it is not among the listed points.
				cell.destroyMultiLayer(rules.layerId);

				if (aim != null) {
					core.aims.onAimIsCollected(delay, info, point, aim.taskType, 0);
				}
			}

			LayerDetonationResult result = new LayerDetonationResult(rules.layerId);
			if (shouldPropagateDetonation) {
				result.allowPropagation = true;
			}
			return result;
		}
		return null;
	}

	/// <summary>
	/// The hook runs before any check, so subclasses see every hit, including blocked ones and
	/// neighbour hits.
	/// </summary>
	LayerDetonationResult detonateMultiLayer(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor) {
		MultiLayer ml = cell.getMultiLayer(rules.layerId);
		if (ml != null) {

			onMultiLayerUnderDetonation(delay, info, point, cell, ml, is_neighboor);
			if (is_neighboor && !allowNeighboorDetonation) {
				return null;
			}

			if (noDetonation) {
				return null;
			}

			// One MultiLayer can span several cells hit by the same detonation; the stored id
			// limits it to one layer per detonation.
			if (info.detonationId == ml.lastDetonationId) {
				// do not allow multilayer detonate more than once during a single detonation
				return null;
			}

			if (!canRemoveMultiLayer(delay, info, point, cell, ml, is_neighboor)) {
				return null;
			}

			LayerDetonationResult result = removeMultiLayerIternal(delay, info, point, cell, 1);
			if (result != null) {
				ml.lastDetonationId = info.detonationId;

				onMultiLayerRemoved(delay, info, point, cell, is_neighboor, ml);
				// The solver is always told -1 here, whatever count removeMultiLayerIternal
				// actually took off.
				core.solver.onLayerChanged(config.layerInfo, -1);
			}
			return result;
		}

		return null;
	}

	/// <summary>
	/// Extra gate for single layers; the default never blocks.
	/// </summary>
	public virtual bool canLayerDetonate(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor) {
		return true;
	}

	/// <summary>
	/// Multi-layer configs go to detonateMultiLayer. A cell without this layer returns null before
	/// the hook is called.
	/// </summary>
	LayerDetonationResult detonateLayer(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor) {
		if (isMultiLayer) {
			return detonateMultiLayer(delay, info, point, cell, is_neighboor);
		}
		int old_layer = cell.getLayer(rules.layerId);
		if (old_layer > 0) {

			onLayerUnderDetonation(delay, info, point, cell, is_neighboor);

			if (is_neighboor && !allowNeighboorDetonation) {
				return null;
			}

			if (noDetonation) {
				return null;
			}

			if (!canLayerDetonate(delay, info, point, cell, is_neighboor)) {
				return null;
			}

			LayerDetonationResult result = removeLayerIternal(delay, info, point, cell, 1);
			if (result != null) {
				// Passes the count left after removal, so 0 means the layer is gone.
				onLayerRemoved(delay, info, point, cell, is_neighboor, cell.getLayer(rules.layerId));
				core.solver.onLayerChanged(config.layerInfo, -1);
			}
			return result;
		}
		return null;
	}

	/// <summary>
	/// Removes layers_diff directly without hooks or gates; the solver is told only when asked and
	/// when something was removed.
	/// </summary>
	public virtual void removeLayerSinglePoint(int delay, FigureDetonation info, Point p, Cell cell, int layers_diff, bool notify_statistics) {
		if (isMultiLayer) {
			return;
		}

		LayerDetonationResult result = removeLayerIternal(delay, info, p, cell, layers_diff);

		if (notify_statistics && result != null) {
			core.solver.onLayerChanged(config.layerInfo, -layers_diff);
		}
	}

	/// <summary>
	/// Queues the add animation with the positive change using removeTemplate's display flags. It
	/// can remove the cell's fruit, and then raises the cell's count.
	/// </summary>
	public virtual void addLayerSinglePoint(int delay, FigureDetonation info, Point p, Cell cell, int layers_diff, bool removeFruit, bool notify_statistics) {
		if (isMultiLayer) {
			return;
		}

		Layers_DetonationInfo detonation_info = config.removeTemplate.clone(rules.layerId, layers_diff);
		StateChange layerModificator = StateChange.create(config.StateAddLayer, p, config.createDuration, delay, 0, detonation_info);
		info.addAnimationAction(p, layerModificator);

		if (removeFruit) {
			standartCombinations.removePointFruit(delay, info, p);
		}

		cell.addLayerQuantity(rules.layerId, layers_diff);
		if (notify_statistics) {
			core.solver.onLayerChanged(config.layerInfo, layers_diff);
		}
	}

	/// <summary>
	/// Each point gets its own one-point FigureDetonation that is sent to animation right away, and
	/// each gets exactly one layer; an empty list does nothing.
	/// </summary>
	public void addLayer(int delay, List<Point> points, bool removeFruit, bool notify_statistics) {
		if (isMultiLayer) {
			return;
		}

		if (points.Count == 0) {
			return;
		}

		foreach (var p in points) {
			var cell = algorithm.table.getCell(p);
			FigureDetonation info = FigureDetonation.createFromPoint(p);

			addLayerSinglePoint(delay, info, p, cell, 1, removeFruit, notify_statistics); // we add layer with quantity 1, not points.Count !

			core.calculateDetonation.sendToAnimation(info, 0);
		}
	}

	/// <summary>
	/// The hooks below do nothing by default; subclasses override them to add effects or to block
	/// removal.
	/// </summary>
	protected virtual void onLayerRemoved(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor, int remaining) { }
	protected virtual void onMultiLayerRemoved(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor, MultiLayer layer) { }

	protected virtual void onLayerUnderDetonation(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor) { }
	protected virtual void onMultiLayerUnderDetonation(int delay, FigureDetonation info, Point point, Cell cell, MultiLayer layer, bool is_neighboor) { }

	protected virtual bool canRemoveMultiLayer(int delay, FigureDetonation info, Point point, Cell cell, MultiLayer layer, bool is_neighboor) { return true; }

	/// <summary>
	/// Returns null unless the layer is configured as a bottom layer; the top-layer method below
	/// follows the same pattern.
	/// </summary>
	public override List<LayerDetonationCalculator> getBottomLayersCalculator() {
		if (config.layerInfo.isBottomLayer) {
			List<LayerDetonationCalculator> result = new List<LayerDetonationCalculator>();
			result.Add(detonateLayer);
			return result;
		}
		return null;
	}

	public override List<LayerDetonationCalculator> getTopLayersCalculator() {
		if (config.layerInfo.isTopLayer) {
			List<LayerDetonationCalculator> result = new List<LayerDetonationCalculator>();
			result.Add(detonateLayer);
			return result;
		}
		return null;
	}

	public override int getId() {
		// The extension id comes from config, so several instances with different configs can be
		// registered.
		return config.extensionId;
	}
}
