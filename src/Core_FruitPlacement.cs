/*
 * Turns a list of special fruit requests into placements on random swipeable ordinary fruits,
 * scheduled after the last planned task. Each placement swaps the cell's fruit in the table at
 * once. It then queues a fly animation and a place animation, sent to the animation layer as a
 * single-point detonation.
 */
using System;
using System.Collections.Generic;

public class Core_FruitPlacement
{
	public class PlacementInfo
	{
		public Fruit flyFruit;
	}

	public void init(ShuffleMatch3Core newCore)
	{
		this.algorithm = newCore.algorithm;
		this.core = newCore;
	}

	public void placeSpecialFruitsOnTableAsLastTimeFrame(List<NewFruitTypeInfo> whatToPlace, bool placeNearby)
	{
		if (whatToPlace.Count == 0) {
			return;
		}

		List<Point> candidates = new List<Point>();

		// Only swipeable cells holding a type 1 fruit are candidates; the shuffle makes both the
		// picks and the nearby pairing random.
		this.algorithm.table.forEach(delegate(Cell cell, Point point) {
			if (Cell.hasFruit(cell) && Cell.canSwipeCell(cell) && cell.fruit.type == 1) {
				candidates.Add(point);
			}
		});

		List<Point> points = candidates;
		URandom.shuffleArray<Point>(points);

		if (placeNearby) {
			points = getNearbyCandidates(points, whatToPlace.Count);
		}

		// With 3 requests and 2 candidates only two requests are kept, so the loop below never
		// reads past the end of points.
		if (whatToPlace.Count > points.Count) {
			whatToPlace.ResizeList(points.Count, null);
		}

		int startTime = this.algorithm.taskPlanner.getLastTaskEndTime();

		for (int i = 0; i < whatToPlace.Count; i++) {
			Point point = points[i];
			NewFruitTypeInfo definition = whatToPlace[i];
			// Fruits start 300 ms apart: the third one (i = 2) flies at startTime + 600 and is
			// placed at startTime + 1800.
			int delay = DELAY_BETWEEN_FRUITS * i;
			placeNewFruit(startTime + delay, point, definition);
		}
	}

	/// <summary>
	/// Only a request for exactly two fruits is paired: it looks for a candidate whose left
	/// neighbour (x - 1) is also a candidate and returns that pair, otherwise the shuffled list
	/// unchanged.
	/// </summary>
	private List<Point> getNearbyCandidates(List<Point> points, int requiredCount)
	{
		if (requiredCount != 2) {
			return points;
		}

		HashSet<Point> pointsSet = new HashSet<Point>(points);
		Dictionary<Point, Point> nearbyPairs = new Dictionary<Point, Point>();

		foreach (Point point1 in points) {
			Point point2 = new Point(point1.x - 1, point1.y);
			if (pointsSet.Contains(point2)) {
				nearbyPairs[point1] = point2;
			}
		}

		List<Point> nearbyKeys = new List<Point>(nearbyPairs.Keys);

		if (nearbyKeys.Count > 0) {
			Point point1 = URandom.getArrayRandomElement<Point>(nearbyKeys);
			Point point2 = nearbyPairs[point1];
			return new List<Point> {
				point1,
				point2
			};
		}

		return points;
	}

	private void placeNewFruit(int delay, Point targetPoint, NewFruitTypeInfo fruitDefinition)
	{
		Cell targetCell = this.algorithm.table.getCell(targetPoint);
		int fruitColor = fruitDefinition.color;

		if (fruitDefinition.useOriginalFruitColor) {
			fruitColor = targetCell.fruit.color;
		}

		Fruit targetFruit = new Fruit(this.algorithm.NextID, fruitColor, fruitDefinition.type,
			fruitDefinition.lineDirection);

		// The model holds the new fruit immediately, while the place state below is keyed to the
		// replaced fruit's ID and carries the new fruit as its replacement.
		Fruit originalFruit = targetCell.fruit;
		targetCell.fruit = targetFruit;
		Fruit flyFruit = new Fruit(this.algorithm.NextID, targetFruit.color,
			targetFruit.type, targetFruit.lineDirection);

		StateChange state = StateChange.create(CoreStates.FlyPlacedFruit, targetPoint, PLACED_FRUIT_FLY_DURATION, delay, 0,
			new PlacementInfo {
				flyFruit = flyFruit
			}, false);

		FigureDetonation detonation = FigureDetonation.createFromPoint(targetPoint);

		// The place state starts when the 1200 ms flight ends and lasts 350 ms.
		StateChange placeState = StateChange.create(DefaultFruitStates.PlaceBonusFruit, targetPoint, 350,
			delay + PLACED_FRUIT_FLY_DURATION, originalFruit.ID, new Default_DetonateInfo {
				replacementFruit = targetFruit
			}, true);

		detonation.addAnimationAction(targetPoint, placeState);
		detonation.addAnimationAction(targetPoint, state);

		this.core.calculateDetonation.sendToAnimation(detonation, 0);
	}


	private const int DELAY_BETWEEN_FRUITS = 300;
	private const int PLACED_FRUIT_FLY_DURATION = 1200;
	private Algorithm algorithm;
	private ShuffleMatch3Core core;
}
