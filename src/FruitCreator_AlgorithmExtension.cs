/*
 * Counts hits on a creator layer and, once it is full, spawns copies of a template fruit
 * elsewhere. Each detonation touching the layer adds one level until stepsBeforeCreation is
 * reached. The next detonation picks up to createFruits random cells outside the blast that hold a
 * plain fruit differing from the template. It places new fruits there after a flight delay, sends
 * fly state changes for animation, and drops the layer back to one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FruitCreator_Task
{
	public Point from;
	public Point to;
	public Fruit flyingFruit;
}

public class FruitCreator_AlgorithmExtension : Layers_AlgorithmExtension
{
	private const int StartDelay = 100;
	private const int OneCellFlyTime = 200;
	
	readonly int layerId;
	readonly int stepsBeforeCreation;
	readonly FruitCreatorFeature.CreatorConfig creatorConfig;
	readonly Fruit template;
	
	public FruitCreator_AlgorithmExtension(StandartLayers.Config config) : base(config) {
		layerId = this.config.layerInfo.layerId;
		creatorConfig = config as FruitCreatorFeature.CreatorConfig;
		template = creatorConfig.fruitTemplate;
		stepsBeforeCreation = creatorConfig.stepsBeforeCreation;
	}

	float getPointDistance(Point a, Point b) {
		return Vector2.Distance((Vector2)a, (Vector2)b);
	}
	
	/// <summary>
	/// Only type 1 fruits that differ from the template qualify; empty cells and other fruit types
	/// do not.
	/// </summary>
	protected bool canPlaceNewFruit(Cell cell) {
		if (Cell.hasFruit(cell)) {
			if (cell.fruit.type == 1) {
				return !Fruit.equals(cell.fruit, creatorConfig.fruitTemplate);
			}
		}
		return false;
	}
	
	List<Point> getCandidates(FigureDetonation info) {
		var candidates = new List<Point>();
		algorithm.table.forEach(
			(cell, point) => {
				if (
					(!info.isPointInDetonation(point))
					&& (canPlaceNewFruit(cell))
				) {
					candidates.Add(point);
				}
			}
		);
		return candidates;
	}
	
	Fruit createByTemplate() {
		return new Fruit(algorithm.NextID, template.color, template.type, template.lineDirection);
	}
	
	void createFruits(int delay, FigureDetonation info, Point point, Cell cell) {
		var candidates = getCandidates(info);
		int count = Mathf.Min(candidates.Count, creatorConfig.createFruits);
		if (count > 0) {
			URandom.shuffleArray(candidates);
			for (int q = 0; q < count; q++) {
				var fruit = createByTemplate();
				core.solver.onFruitCreated(fruit);
				var to = candidates[q];
				// prepare flying fruit animation
				int baseDelay = delay + StartDelay;
				// Example: a target 3 cells away gives a 600 flight, so the fruit is added at
				// delay + 700, and the animation action starts at baseDelay and lasts 600.
				int delayAfterTakingOff = (int) (getPointDistance(point, to) * OneCellFlyTime);
				standartCombinations.addCustomFruit(fruit, baseDelay + delayAfterTakingOff, info, to, algorithm.table.getCell(to));
				info.addAnimationAction(
					point,
					StateChange.create(
						creatorConfig.StateFlyPerformFly, point,
						delayAfterTakingOff, baseDelay, 0,
						new FruitCreator_Task() {from = point, to = to, flyingFruit = createByTemplate()}
				));
				// mark fruit as placed
				info.markProcessed(to);
			}
		}
	}
	
	protected override void onLayerUnderDetonation(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor) {
		// After the main level finishes, the layer neither grows nor creates fruits.
		if (core.gameRunner.mainLevelFinished) return;
		
		if (cell.getLayer(layerId) > 0) {
			int layers = cell.getLayer(layerId);
			// Example: with stepsBeforeCreation 3, hits raise the layer from 1 to 2 and then to 3.
			// The next hit creates fruits and removes 2 layers, leaving 1; counts above 3 do
			// nothing.
			int fill = stepsBeforeCreation;
			if (layers < fill) {
				addLayerSinglePoint(delay, info, point, cell, 1, false, true);
			} else if (layers == fill) {
				createFruits(delay, info, point, cell);
				removeLayerSinglePoint(delay + StartDelay, info, point, cell, fill - 1, true);
			}
		}
	}
	
	public override List<AnimationExtension> getAnimationExtensions() {
		var list = base.getAnimationExtensions();
		list.Add(new FruitCreator_BasicAnimation(creatorConfig));
		return list;
	}
}
