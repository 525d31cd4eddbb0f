/*
 * Works out what a matched figure destroys and turns it into timed animation tasks.
 * detonateFigureAndAnimate lets special-fruit creators act on the figure, then processes each
 * figure point: the first of top layer, fruit or bottom layer present is removed. Fruit results
 * may ask for propagation, and processNeighboors resolves those neighbour points until no new ones
 * appear. sendToAnimation then adds score tasks and queues everything through the task planner,
 * possibly later so that fruit falling from above lands first. Calculators come from the
 * algorithm's lists, and a fruit is handled by the first calculator that returns a result.
 */
using System.Collections.Generic;
using System;

public class Core_CalculateDetonation
{
	Algorithm algorithm;
	ShuffleMatch3Core core;

	public const int ScoreDuration = 1700;
	public const int ScoreDelay = 40;

	/// <summary>
	/// The backing field holds the score XORed with KEY; the property XORs again on read and write,
	/// so callers always see the plain value.
	/// </summary>
	int _calculatedScore;
	public int calculatedScore
	{
		get { return _calculatedScore ^ KEY; }
		set { _calculatedScore = value ^ KEY; }
	}

	public void addCalculatedScore(int scoreDiff)
	{
		// The running score is capped: 140 + 25 is stored as 150.
		calculatedScore += scoreDiff;
		if (calculatedScore > MaxScore)
			calculatedScore = MaxScore;
	}

	const int KEY = 0x010a40b5;
	const int MaxScore = 150;

	/// <summary>
	/// When false, no score tasks are added and calculatedScore does not grow.
	/// </summary>
	public bool allowScore;

	public void init(ShuffleMatch3Core newCore)
	{
		algorithm = newCore.algorithm;
		core = newCore;
		calculatedScore = 0;
	}

	LayerDetonationResult detonateLayers(List<LayerDetonationCalculator> list, int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
	{
		// A neighbour point already handled in this detonation returns null without calling any
		// calculator.
		if (info.processedNeigboors.Contains(point))
			return null;
		LayerDetonationResult res = null;
		foreach (LayerDetonationCalculator func in list)
		{
			res = func(delay, info, point, cell, is_neighboor);
			// A result with allowPropagation false stops the loop; otherwise every calculator runs
			// and the last one's return value is kept.
			if (res != null && !res.allowPropagation)
				break;
		}
		if(res != null)
		{
			// A point that produced a result is recorded, and a conditional fruit in its cell also
			// gets one removal attempt.
			info.processedNeigboors.Add(point);
			processConditionalFruits(delay, info, point, cell, is_neighboor);
		}
		return res;
	}
	FruitDetonationResult processConditionalFruits(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
	{
		// Nothing is done when no conditional calculators are registered.
		if (algorithm.calculatorConditionalFruit.Count == 0)
			return null;
		if (Cell.hasFruit(cell) && cell.fruit.isConditionalFruit == true)
		{
			return removeOneConditionalFruit(delay, info, point, cell, is_neighboor);
		}
		return null;
	}
	LayerDetonationResult removeOneTopLayer(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
	{
		return detonateLayers(algorithm.calculatorTopLayers, delay, info, point, cell, is_neighboor);
	}
	LayerDetonationResult removeOneBottomLayer(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
	{
		return detonateLayers(algorithm.calculatorBottomLayers, delay, info, point, cell, is_neighboor);
	}
	FruitDetonationResult removeFruitByFunctions(List<FruitDetonationCalculator> list, int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
	{
		FruitDetonationResult res = null;
		foreach (FruitDetonationCalculator func in list)
		{
			res = func(delay, info, point, cell, is_neighboor);
			if (res != null)
				break;
		}
		
		// Only neighbour hits are recorded here, since figure points use markProcessed; info is
		// null when called from detonateConditionalPoint.
		if(res != null && is_neighboor && info != null)
			info.processedNeigboors.Add(point);

		return res;
	}
	FruitDetonationResult removeOneFruit(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
	{
		return removeFruitByFunctions(algorithm.calculatorFruit, delay, info, point, cell, is_neighboor);
	}
	FruitDetonationResult removeOneConditionalFruit(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor)
	{
		FruitDetonationResult result = removeFruitByFunctions(algorithm.calculatorConditionalFruit, delay, info, point, cell, is_neighboor);
		if(result != null)
			return result;
		return null;
	}

	void findNearbyPoints(int delay, FigureDetonation info, Point point)
	{
		// Neighbour points are stored in info.nearbyDelay with the propagation delay, for
		// processNeighboors to resolve.
		info.setNearbyDelay(algorithm.table.getCellNeighboursPoints(point), delay);
	}

	void processNeighboors(FigureDetonation info)
	{
		Dictionary<Point, int> savedNearbyPoints = null;
		do
		{
			// A copy is iterated because processing a neighbour can add entries; the loop repeats
			// until a pass adds none, and points already handled return at once.
			savedNearbyPoints = new Dictionary<Point, int>(info.nearbyDelay);
			foreach (var pair in savedNearbyPoints)
			{
				Point p = pair.Key;
				int delay = pair.Value;
				processNeighboorPoint(info, p, delay);
			}
		} while (savedNearbyPoints.Count != info.nearbyDelay.Count);
	}

	public void sendToAnimation(FigureDetonation info, int pause_before_start = 0)
	{
		processNeighboors(info);
		assignScoreTasks(info, allowScore);

		List<StateChange> tasks = info.getAllAnimationTasks();
		int min_delay = algorithm.taskPlanner.getMinStartDelay(tasks, pause_before_start);

		if (info.waitUntilMovedownDoneBeforeDetonation)
		{
			// Example: a planner minimum of 300 ms with fall delays of 200 and 450 over animated
			// points gives a start of 450 ms.
			int delayBasedOnUpperFruits = getDetonationMinDelayBasedOnUpperFruits(info, pause_before_start);
			if (delayBasedOnUpperFruits > min_delay)
				min_delay = delayBasedOnUpperFruits;
		}

		algorithm.taskPlanner.addTasksWithDelayAsLastTimeframe(min_delay, tasks);
	}

	int getDetonationMinDelayBasedOnUpperFruits(FigureDetonation info, int pause_before_start)
	{
		Dictionary<Point, int> delaysOverPoints = new Dictionary<Point, int>();
		foreach (Point p in info.animationActions.Keys)
		{
			core.fallDown.getDelaysOverPoint(p, delaysOverPoints, pause_before_start);
		}
		int res = 0;
		foreach(int value in delaysOverPoints.Values)
		{
			if (value > res)
				res = value;
		}
		return res;
	}

	void assignScoreTasks(FigureDetonation info, bool allow_score)
	{
		if (allow_score == false)
			return;

		// score for combinations given to center point

		if (info.figureScore != 0)
		{
			// The combination score goes to the centre point, together with the fruit it held
			// before detonation.
			info.addPointScore(info.figureCenter, info.figureScore, info.figureCenterFruit);
		}

		// score tasks

		foreach (var pair in info.scores)
		{
			ScorePoint score = pair.Value;
			Point p = pair.Key;
			if (score.score != 0)
			{
				// only show score points over cells,that are actually detonating
				if (info.animationActions.ContainsKey(p))
				{
					List<StateChange> tasks = info.animationActions[p];
					if (tasks.Count > 0)
					{
						StateChange oldTask = tasks[0];
						// The popup starts ScoreDelay after the point's first task, e.g. a first
						// task at 120 ms gives 160 ms.
						int delayAfterFirstTask = oldTask.startTime + ScoreDelay;
						StateChange task = StateChange.create(CoreStates.ShowScore, p, ScoreDuration, delayAfterFirstTask, 0, score);
						// Score is counted only for points whose popup is actually added.
						addCalculatedScore(score.score);
						info.addAnimationAction(p, task);

						algorithm.animation.addScoreSolver(score.score);
					}
				}
			}
		}
	}

	void processNeighboorPoint(FigureDetonation info, Point p, int delay)
	{
		// Neighbour points are skipped if already resolved as neighbours or as figure points.
		if (info.processedNeigboors.Contains(p))
			return;
		if (info.isProcessed(p) == true)
			return;

		Cell cell = algorithm.table.getCell(p);

		if (Cell.canDetonateCell(cell) == false)
		{
			// it's figure center,do nothing
		}
		else if (cell.hasTopLayers)
		{
			removeOneTopLayer(delay, info, p, cell, true);
		}
		else if (Cell.hasFruit(cell))
		{
			removeOneFruit(delay, info, p, cell, true);
        }
		else if (cell.hasBottomLayers)
		{
			removeOneBottomLayer(delay, info, p, cell, true);
		}
	}

	public void processFigurePoint(FigureDetonation info, Point p, int delay, int lock_id = 0)
	{
		if (info.isProcessed(p) == true)
			return;

		// Points reported locked for this lock_id are skipped before marking, so they stay
		// unprocessed.
		if (info.isPointLocked(p, lock_id))
			return;

		// Marked before detonating, so any later call for p in this figure returns at once.
		info.markProcessed(p);

		Cell cell = algorithm.table.getCell(p);

		if(Cell.canDetonateCell(cell) == false)
		{
			// it's figure center,do nothing
		}
		else if(cell.hasTopLayers)
		{
			// A copy of the cell is taken before the top layer is removed; only the first copy for
			// a point is kept.
			saveTopLayerBeforeDetonation(p, cell, info);
			removeOneTopLayer(delay, info, p, cell, false);
		}
		else if(Cell.hasFruit(cell))
		{
			FruitDetonationResult result = removeOneFruit(delay, info, p, cell, false);
			if(result != null)
			{
				// A fruit result can also ask for the bottom layer to go and for spreading to
				// neighbours with its own delay.
				if (result.removeBottomLayer)
					removeOneBottomLayer(delay, info, p, cell, false);
				if (result.propagateToNeighboors)
					findNearbyPoints(result.propagateToNeighboorsDelay, info, p);
            }
        }
		else if(cell.hasBottomLayers)
		{
			removeOneBottomLayer(delay, info, p, cell, false);
		}
	}

	void saveTopLayerBeforeDetonation(Point point, Cell cell, FigureDetonation info)
	{
		Cell cellCopy = new Cell();
		cell.copyTo(cellCopy);
		if (!info.detonatedTopLayersBeforeDetonation.ContainsKey(point))
			info.detonatedTopLayersBeforeDetonation.Add(point, cellCopy);
	}

	public void detonateFigureAndAnimate(Figure figure, int delay, int pause_before_start = 0)
	{
		FigureDetonation info = new FigureDetonation(figure);
		// The centre fruit is captured before any removal so the combination score can name it.
		Cell centerCell = algorithm.table.getCell(info.figureCenter);
		if (Cell.hasFruit(centerCell))
			info.figureCenterFruit = centerCell.fruit;
		// Special-fruit creators see the figure before any cell is detonated.
		foreach (PlaceSpecialFruitsInFigure placer in algorithm.specialFruitsCreators)
		{
			placer(info);
		}
		
		foreach (Point p in info.figurePoints)
		{
			processFigurePoint(info, p, delay);
		}
		sendToAnimation(info, pause_before_start);
	}

	public void detonateMultipleFiguresAndAnimate(List<Figure> figures, int delay, int pause_before_start = 0)
	{
		// sort figures by top position
		
		figures.Sort(delegate (Figure x, Figure y)
		{	
			// Smallest minimum y goes first, e.g. a figure with min y 2 is detonated before one
			// with min y 5.
			return x.getMinY() - y.getMinY();
		});

		foreach (Figure figure in figures)
		{
			detonateFigureAndAnimate(figure, delay, pause_before_start);
		}
	}

	// processes conditional fruits on that point

	public bool detonateConditionalPoint(int delay, Point point, Cell cell, bool is_neighboor, int pause_before_start = 0)
	{
		// Without a figure, only the conditional fruit is handled, and only a result that carries
		// its own detonation info gets animated.
		FruitDetonationResult conditionalResult = processConditionalFruits(delay, null, point, cell, is_neighboor);
		if(conditionalResult != null)
		{
			if(conditionalResult.info != null)
				sendToAnimation(conditionalResult.info, pause_before_start);
            return true;
		}
		return false;
	}

	public void detonateDelayedPoints(List<Point> list, int delay)
	{
		foreach(Point fig in list)
		{
			// Each delayed point is detonated as its own single-point figure.
			detonateFigureAndAnimate(Figure.createFromPoint(fig, 0), delay);
		}
	}

	public void expandDetonation(Dictionary<Point, int> expansion, FigureDetonation info)
	{
		// All expansion points are locked under one id, which is passed on so processFigurePoint
		// handles them; each value is that point's delay.
		int lock_id = info.lockExpansionPoints(expansion.Keys);
		foreach (var pair in expansion)
		{
			processFigurePoint(info, pair.Key, pair.Value, lock_id);
		}
	}
}
