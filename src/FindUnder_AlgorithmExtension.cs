/*
 * Places FindUnder fruits at level start and collects them when they are detonated. After the
 * predefined fruits are added, it counts those already on the board and fills the shortfall up to
 * on_start at random eligible cells. When such a fruit is detonated, it reports the aim, removes
 * the fruit and builds a normal detonation result, all delayed by DelayBeforeCollect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FindUnder_AlgorithmExtension : AlgorithmExtension
{
	public ShuffleMatch3Core core;
	public DefaultSwipeCombos standartCombinations;
	public const int DelayBeforeCollect = 300;
	
	int fruitType;
	int layerId;
	FindUnder_LevelInfo info;
	AimInfo task;

	public override void init()
	{
		fruitType = FindUnderFeature.fruitType;
		info = algorithm.level_info.getExtensionInfo<FindUnder_LevelInfo>(FindUnderFeature.LevelInfoId);
		layerId = FindUnderLayerFeature.LayerId;
		task = FeatureManager.Instance.getTaskTypeByName("FindUnder");
		core = algorithm.getExtension<ShuffleMatch3Core>(ShuffleMatch3Core.ID);
		standartCombinations = algorithm.getExtension<DefaultSwipeCombos>(DefaultSwipeCombos.ID);
	}
	
	/// <summary>
	/// A cell qualifies when it is shown, has a positive count on the FindUnder layer, and is
	/// either empty or holds a type 1 fruit, which the new fruit replaces.
	/// </summary>
	bool canPlaceBear(Cell cell) {
		return ((cell != null) &&
			(cell.showable) &&
			(cell.getLayer(layerId) > 0) &&
			((cell.fruit == null) || (cell.fruit != null && cell.fruit.type == 1))
			);
	}
	
	void placeStartingFruits() {
		int _bears_given = 0;
		Table _table = algorithm.table;
		var eligible_points = new List<Point>();
		_table.forEach(
			(cell, point) => {
				if (cell != null && cell.fruit != null && cell.fruit.type == fruitType) {
					_bears_given++;
				} else if (canPlaceBear(cell)) {
					eligible_points.Add(point);
				}
			}
		);
		URandom.shuffleArray(eligible_points);
		// Example: on_start 5 with 2 already on the board and 10 eligible cells creates 3 fruits
		// at the first 3 shuffled points; with only 1 eligible cell, just 1 is created. A zero or
		// negative shortfall creates nothing.
		int to_create = info.on_start - _bears_given;
		if (to_create > 0) {
			eligible_points = eligible_points.GetRange(0, Math.Min(to_create, eligible_points.Count));
			foreach (Point f in eligible_points) {
				var cell = _table.getCell(f);
				cell.fruit = new Fruit(algorithm.NextID, 0, fruitType, 0);
			}
		}
	}
	
	FruitDetonationResult detonateFindUnder(int delay, FigureDetonation detonationInfo, Point point, Cell cell, bool is_neighboor) {
		// Returns null for fruits of any other type.
		if (cell.fruit.type == fruitType) {
			if (detonationInfo == null) detonationInfo = FigureDetonation.createFromPoint(point);
			// The fruit is kept before removePointFruit so the result can still be built from it.
			Fruit detonatedFruit = cell.fruit;
			// The aim, the removal and the result all use delay + DelayBeforeCollect; for example,
			// delay 0 gives 300.
			core.aims.onAimIsCollected(delay + DelayBeforeCollect, detonationInfo, point, task.taskType, 0);
			// remove from cell
			standartCombinations.removePointFruit(delay + DelayBeforeCollect, detonationInfo, point);
			// detonate fruit
			FruitDetonationResult res = standartCombinations.createFruitNormalResult(detonatedFruit, delay + DelayBeforeCollect);
			res.info = detonationInfo;
			return res;
		}
		return null;
	}
	
	public override List<FruitDetonationCalculator> getCalculatorConditionFruits() {
		List<FruitDetonationCalculator> res = new List<FruitDetonationCalculator>();
		res.Add(detonateFindUnder);
		return res;
	}
	
	public override List<CallbackVoid> hooksPredefinedFruitsAdded() {
		List<CallbackVoid> actionsList = new List<CallbackVoid>();
		actionsList.Add(placeStartingFruits);
		return actionsList;
	}
	
	public override List<AnimationExtension> getAnimationExtensions() {
		var a = new CustomFruit_Config();
		a.featureName = "FindUnder";
		a.fruitType = fruitType;
		var list = new List<AnimationExtension>();
		list.Add(new CustomFruit_BasicAnimation(a));
		return list;
	}
}
