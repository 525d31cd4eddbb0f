/*
 * Creates, targets and detonates the XFour special fruit. placeXFourInFigure accepts only a figure
 * of exactly two lines, each of size 2. It tries to turn one of the figure's cells into a new
 * XFour, trying the last swipe's destination first, then its origin, then the figure's points in
 * order, and queues the new fruit in info.replaceFruitsDuringDetonation. When an XFour detonates,
 * xFourFruit removes it and scores every cell outside the swipe and the figure. It then expands a
 * detonation at one of the best-scoring cells once a distance-based flight time has passed.
 * comboProcessor tells whether a swipe pairs an XFour with another special fruit and, when asked,
 * detonates both swiped cells at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class Default_XFour {
	/// <summary>
	/// Gives access to the board table and to fresh fruit IDs.
	/// </summary>
	private readonly Algorithm algorithm;
	private readonly ComboUtils comboUtils;

	/// <summary>
	/// Fixed part of the XFour animation length, in the same time units as delay; the flight time
	/// is added to it.
	/// </summary>
	private const int DETONATION_TIME = 180;
	/// <summary>
	/// Flight time per cell of straight-line distance; a target 3 cells across and 4 down is 5
	/// cells away, so it flies for 5 * 220 = 1100.
	/// </summary>
	private const int OneCellFlyTime = 220;

	public Default_XFour(Algorithm algorithm, ComboUtils comboUtils) {
		this.algorithm = algorithm;
		this.comboUtils = comboUtils;
	}

	/// <summary>
	/// Succeeds only if the point lies in the figure and holds a fruit whose colour supports
	/// combos, and comboUtils allows placing it there; on failure info is left unchanged.
	/// </summary>
	bool tryToPlaceXFourInPoint(Point where, FigureDetonation info) {

		Figure figure = info.figure;

		if (!Figure.isPointInFigure(figure, where)) {
			return false;
		}

		Cell cell = algorithm.table.getCell(where);
		if (Cell.hasFruit(cell) && comboUtils.isColorSupportedForCombos(cell.fruit) && comboUtils.canPlaceFruit(where, cell.fruit, info)) {
			info.figureCenter = where;

			// The XFour keeps the colour of the fruit it replaces and gets a new ID from the
			// algorithm.
			Fruit newFruit = new Fruit(algorithm.NextID, cell.fruit.color, StandartFruitType.XFour, 0);
			comboUtils.core.solver.onFruitCreated(newFruit);

			// The XFour is not put into the cell now; it is recorded as a replacement that the
			// detonation applies to this point.
			info.replaceFruitsDuringDetonation[where] = newFruit;

			return true;
		}
		return false;
	}

	public void placeXFourInFigure(FigureDetonation info) {

		Figure figure = info.figure;

		// Any other figure shape produces no XFour and leaves info untouched.
		if (figure.lines.Count != 2 || figure.lines[0].size() != 2 || figure.lines[1].size() != 2) {
			return;
		}

		// Preferring the swipe destination, then the swipe origin, puts the XFour where the player
		// moved before falling back to the figure's own enumeration order.
		var swipeInfo = comboUtils.core.swipe.getLastSwipeInfo();
		if (swipeInfo != null) {
			if (tryToPlaceXFourInPoint(swipeInfo.to, info)) {
				return;
			}
			if (tryToPlaceXFourInPoint(swipeInfo.swipe, info)) {
				return;
			}
		}

		foreach (var point in Figure.getPointsInFigure(figure)) {
			if (tryToPlaceXFourInPoint(point, info)) {
				return;
			}
		}
	}

	/// <summary>
	/// Returns -1 for a missing or hidden cell or one holding an XFour, so those never win.
	/// Otherwise it adds 1 each for a combo-capable colour, a Bomb, Line or Super type, and a
	/// colour in the active aims. It adds 2 for a swipeable cell with no layers when the bonus is
	/// on, plus the layer score below.
	/// </summary>
	int getCellScore(Cell cell, HashSet<int> aimFruitColors, bool giveBonusForFreeCell) {
		if (cell != null && cell.showable) {
			int score = 0;
			if (cell.fruit != null) {
				if (cell.fruit.type == StandartFruitType.XFour) {
					return -1;
				}

				if (comboUtils.isColorSupportedForCombos(cell.fruit)) {
					score += 1;
				}
				if (cell.fruit.type == StandartFruitType.Bomb || cell.fruit.type == StandartFruitType.Line || cell.fruit.type == StandartFruitType.Super) {
					score += 1;
				}
				if (aimFruitColors.Contains(cell.fruit.color)) {
					score += 1;
				}
			}

			if (giveBonusForFreeCell) {
				if (Cell.canSwipeCell(cell) && cell.activeLayers.Count == 0) {
					score += 2;
				}
			}

			// Layer score is the mean positive solverScoreRemove times 5, rounded: layers scoring
			// 0.4 and 0.8 give 1.2 * 5 / 2 = 3. A nonzero mean that rounds to 0, such as 0.05,
			// becomes 3.
			float layer_scores = 0;
			int layers_fand = 0;

			foreach (var k in cell.activeLayers) {
				var layer_info = Cell.getLayerInfo(k.Key);
				if (layer_info != null && layer_info.solverScoreRemove > 0) {
					layer_scores += layer_info.solverScoreRemove;
					layers_fand++;
				}
			}

			if (layers_fand > 0) {
				int f = (int)UnityEngine.Mathf.RoundToInt(layer_scores * 5f / layers_fand);
				if (f == 0) {
					f = 3;
				}
				score += f;
			}

			return score;
		}
		return -1;
	}
	/**
	 * @param excluded list of excluded points that should not be considered
	 * @return empty box or null if there are no appropriate boxes
	 */
	PointPtr getPointToApplyXFour(HashSet<Point> excluded, Point initialPoint) {
		// maxScore starts at 0, so -1 cells are never candidates, and 0-score cells are chosen
		// only when nothing scores higher. All cells tied at the top score are kept and one is
		// picked at random.
		List<Point> candidates = new List<Point>();
		int maxScore = 0;
		var aimFruitColors = comboUtils.core.aims.getActiveFruitColorsAims();
		// Free cells earn a bonus only when a roll-out aim exists and the cell the XFour started
		// from still carries the roll-out layer.
		bool giveBonusForFreeCells = false;
		if (comboUtils.core.aims.hasAimWithType(RollOutFeature.AIM_TASK_TYPE)) {
			var initialCell = algorithm.table.getCell(initialPoint);
			if (initialCell != null && initialCell.getLayer(RollOutFeature.LAYER_ID) > 0) {
				giveBonusForFreeCells = true;
			}
		}
		algorithm.table.forEach((Cell cell, Point point) => {
			if (!excluded.Contains(point)) {
				var score = getCellScore(cell, aimFruitColors, giveBonusForFreeCells);
				// A strictly higher score drops the earlier candidates; the next check then adds
				// this point as the first one at the new maximum.
				if (score > maxScore) {
					maxScore = score;
					candidates.Clear();
				}
				if (score == maxScore) {
					candidates.Add(point);
				}
			}
		});

		if (candidates.Count > 0) {
			Point point = URandom.getArrayRandomElement(candidates);
			return new PointPtr(point);
		}

		return null;
	}

	/** 
	 * @return list with points that should ne be taken into account when placing new X-Four box
	 */
	HashSet<Point> getExcludedPoints(FigureDetonation info) {
		// Both swipe points and every figure point are excluded, so the XFour flies away from the
		// cells this swipe and detonation already cover.
		HashSet<Point> result = new HashSet<Point>();

		var swipeInfo = comboUtils.core.swipe.getLastSwipeInfo();
		if (swipeInfo != null) {
			result.Add(swipeInfo.swipe);
			result.Add(swipeInfo.to);
		}

		if (info.figure != null) {
			info.figure.forEach(point => result.Add(point));
		}
		return result;
	}

	/// <summary>
	/// Neighbour hits and non-XFour fruit return null without changes. Otherwise the fruit is
	/// removed, a target is detonated after the flight, the aim for its colour is reported, and a
	/// normal fruit result is returned.
	/// </summary>
	public FruitDetonationResult xFourFruit(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor) {
		if (is_neighboor) {
			return null;
		}

		var fruit = cell.fruit;
		if (fruit.type == StandartFruitType.XFour) {
			// The cell is emptied before the target search.
			cell.fruit = null;

			XFourDetonationInfo d = new XFourDetonationInfo();
			d.detonateTime = DETONATION_TIME;
			PointPtr optional = getPointToApplyXFour(getExcludedPoints(info), point);
			if (optional != null) {

				d.flyTo = optional;
				// Flight time grows with distance; see OneCellFlyTime for a worked value.
				d.flyTime = (int)(getPointDistance(point, (Point)optional) * OneCellFlyTime);

				// The target's detonation starts only when the XFour arrives: at delay + flyTime.
				Dictionary<Point, int> ppps = new Dictionary<Point, int> {
					{ (Point)optional, delay + d.flyTime }
				};

				comboUtils.core.calculateDetonation.expandDetonation(ppps, info);

			} else {
				// no points. Detonate XFour without boosters
				d.flyTo = null;
				d.flyTime = 0;
			}

			// The animation covers both the flight and the fixed detonation time; without a target
			// it is just DETONATION_TIME.
			int XFourTime = d.detonateTime + d.flyTime;
			StateChange modificator = StateChange.create(DefaultFruitStates.DetonateXFour, point, XFourTime, delay, fruit.ID, d, true);

			info.addAnimationAction(point, modificator);

			comboUtils.core.aims.onAimIsCollected(delay, info, point, comboUtils.Task_AimFruits, fruit.color);
			return comboUtils.createFruitNormalResult(fruit, delay);
		}

		return null;
	}

	float getPointDistance(Point a, Point b) {
		// Straight-line distance between the two points after converting them to Vector2.
		return Vector2.Distance((Vector2)a, (Vector2)b);
	}

	/// <summary>
	/// Builds a figure of two one-point lines, detonates both points at the same delay in a new
	/// FigureDetonation and sends it to animation at once.
	/// </summary>
	void simpleDetonation(int delay, Point center, Point other) {
		Figure figure = new Figure(new Line(center, center), 0);
		figure.addLine(new Line(other, other));
		FigureDetonation info = new FigureDetonation(figure);


		Dictionary<Point, int> ppps = new Dictionary<Point, int> {
			{ center, delay },
			{ other, delay },
		};

		comboUtils.core.calculateDetonation.expandDetonation(ppps, info);


		comboUtils.core.calculateDetonation.sendToAnimation(info, 0);
	}

	/// <summary>
	/// Both swiped cells must hold fruit, since both types are read. It returns true when one fruit
	/// is an XFour and the other is an XFour, Line, Bomb or Super; with detonate false it only
	/// reports whether the combo applies.
	/// </summary>
	public bool comboProcessor(SwipeInfo info, bool detonate) {
		var _fruitA = info.swipeCell.fruit.type;
		var _fruitB = info.toCell.fruit.type;
		if (_fruitA == StandartFruitType.XFour || _fruitB == StandartFruitType.XFour) {
			Fruit other = null;
			if (_fruitA == StandartFruitType.XFour) {
				other = info.toCell.fruit;
			} else {
				other = info.swipeCell.fruit;
			}
			if (other.type == StandartFruitType.XFour || other.type == StandartFruitType.Line || other.type == StandartFruitType.Bomb || other.type == StandartFruitType.Super) {
				// The combo detonates the two swiped cells together at delay 0.
				if (detonate)
					simpleDetonation(0, info.swipe, info.to);
				return true;
			}
		}
		return false;
	}
}
