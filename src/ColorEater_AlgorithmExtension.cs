/*
 * Moves colour-eater layer pieces around the table after each user move. At init, every cell
 * carrying the configured layer becomes a free eater. When a user-started detonation sequence
 * finishes with something detonated, each free eater acts in turn, in ascending row order. It eats
 * every neighbouring fruit of its colour and then jumps to a random neighbour holding a fruit of
 * another colour. An eater hit during the move becomes dizzy instead. Dizzy eaters not hit again
 * during a move recover at its end. All actions are queued as animation state changes timed after
 * the planner's last task.
 */
using System.Collections.Generic;

/// <summary>
/// Carries the source and target of a jump to the jump animation state.
/// </summary>
public class MovingLayer_Task {
	public Point from;
	public Point to;
}

public class ColorEater_AlgorithmExtension: Layers_AlgorithmExtension
{
	/// <summary>
	/// becomeDizzy moves a point from the free set to the dizzy set, and removeDizziness moves it
	/// back.
	/// </summary>
	readonly HashSet<Point> dizzyColorEaters = new HashSet<Point>();
	readonly HashSet<Point> freeColorEaters = new HashSet<Point>();
	private bool hasColorEater;
	private const int JUMP_TIME = 500;
	private const int EATING_DURATION = 1200;
	private const int EAT_SINGLE_POINT_DURATION = 150;
	private readonly ColorEaterFeature.ColorEaterConfig colorEaterConfig;
	private bool listeningMove;
	/// <summary>
	/// Points hit during the current move. These stay dizzy rather than recovering when the move
	/// ends.
	/// </summary>
	readonly HashSet<Point> dizzyDuringThisMove = new HashSet<Point>();
	public ColorEater_AlgorithmExtension(StandartLayers.Config config): base(config)
	{
		colorEaterConfig = (ColorEaterFeature.ColorEaterConfig) config;
	}

	public override void init()
	{
		base.init();

		initColorEaterPoints();
		// hasColorEater is set only here, so a level with no eaters at start never reacts to
		// moves.
		if (freeColorEaters.Count > 0)
		{
			hasColorEater = true;
		}
		
		colorEaterConfig.createDuration = 0;
		config.removeDuration = 0;
	}

	private void initColorEaterPoints() {
		algorithm.table.forEach((cell, p) => {
			if (cell != null && cell.getLayer(rules.layerId) > 0) {
				// если клетка не нулевая и есть слой нашего типа то добавляем
				freeColorEaters.Add(p);
			}
		});
	}

	private void hook_detonateEverything_start(bool user_iniated)
	{
		if (user_iniated && hasColorEater)
		{
			listeningMove = true;
			dizzyDuringThisMove.Clear();
		}
	}

	private bool hook_detonateEverything_finish(bool has_something_detonated)
	{
		bool appliedMove = false;
		if (listeningMove && has_something_detonated) {
			listeningMove = false;
			// Eater actions start where the move's planned animations end.
			int delay = algorithm.taskPlanner.getLastTaskEndTime();
			List<Point> free_color_eaters = new List<Point>(freeColorEaters);
			// Sorted by y in ascending order, so eaters at y 4 and y 1 act in the order 1, then 4.
			// The loop runs over a copy, so an eater that jumps in this pass does not act again at
			// its new point.
			free_color_eaters.Sort((a, b) => a.y - b.y);
			foreach (Point point in free_color_eaters) {
				bool applied = eatAndJump(delay, point);
				appliedMove = applied || appliedMove;
			}

			// The set is copied because removeDizziness changes it.
			var dizzy = new List<Point>(dizzyColorEaters);
			foreach (Point p in dizzy) {
				if (!dizzyDuringThisMove.Contains(p)) {
					removeDizziness(delay, p);
				}
			}
		}
		return appliedMove;
	}

	// чтоб хомяк не пытался раньше времени съесть фрукт
	protected override void onLayerUnderDetonation(int delay, FigureDetonation info ,Point point, Cell cell, bool isNeighbour) {
		// A free eater that is hit leaves the free set, so it will not eat or jump when this move
		// ends.
		if (freeColorEaters.Contains(point)) {
			becomeDizzy(delay, info, point);
			dizzyDuringThisMove.Add(point);
		}
		if (dizzyColorEaters.Contains(point)) {
			dizzyDuringThisMove.Add(point);
		}
	}

	private void removeDizziness(int delay, Point p) {
		dizzyColorEaters.Remove(p);
		freeColorEaters.Add(p);
		FigureDetonation info = FigureDetonation.createFromPoint(p);
		info.addAnimationAction(p, StateChange.create(colorEaterConfig._idle_state, p, 0, delay, 0));
		core.calculateDetonation.sendToAnimation(info, 0);
	}


	private bool eatAndJump(int delay, Point currentPoint)
	{
		List<Point> jumpPoints;
		List<PointPtr> pointsToEat;
		bool hasEatPoints;

		bool canJump = false;

		getAccessibleForJumpNeighbours(currentPoint, out jumpPoints, out pointsToEat, out hasEatPoints);
		if (jumpPoints.Count > 0) {
			canJump = true;
		}

		// Returns false and sends nothing when no neighbour can be eaten or jumped to.
		if (!canJump && !hasEatPoints) return false;

		FigureDetonation info = FigureDetonation.createFromPoint(currentPoint);

		if (hasEatPoints)
		{
			info.addAnimationAction(
				currentPoint,
				StateChange.create(colorEaterConfig._eat_state, currentPoint, EATING_DURATION, delay, 0));
			eatPoints(delay, EAT_SINGLE_POINT_DURATION, info, pointsToEat);
			// The jump starts after eating ends. With delay 300, eating runs from 300 to 1500, the
			// layer leaves at 1500 and appears at the target at 2000.
			delay += EATING_DURATION;
		}

		if (canJump)
		{
			Point movePoint;
			Cell cell;
			movePoint = URandom.getArrayRandomElement(jumpPoints);
			cell = algorithm.table.getCell(movePoint);
			Cell cActive = algorithm.table.getCell(currentPoint);

			removeLayerSinglePoint(delay, info, currentPoint, cActive, 1, false);
			addLayerSinglePoint(delay + JUMP_TIME, info, movePoint, cell, 1, false, false);

			MovingLayer_Task task = new MovingLayer_Task();
			task.from = currentPoint;
			task.to = movePoint;

			// Tracking moves to the target at once, while the animation follows on the planned
			// delays.
			freeColorEaters.Remove(currentPoint);
			freeColorEaters.Add(movePoint);

			info.addAnimationAction(
				currentPoint,
				StateChange.create(colorEaterConfig._jump_state, currentPoint, JUMP_TIME, delay, 0, task, false));
		}

		core.calculateDetonation.sendToAnimation(info, 0);
		return true;
	}

	private void becomeDizzy(int delay, FigureDetonation info ,Point point) {
		freeColorEaters.Remove(point);
		dizzyColorEaters.Add(point);

		Layers_DetonationInfo layer_info = new Layers_DetonationInfo();
		layer_info.layerId = config.layerInfo.layerId;
		info.addAnimationAction(
			point,
			StateChange.create(colorEaterConfig._dizzy_state, point, 0, delay, 0, layer_info, false));
	}

	private void eatPoints(int delay, int step ,FigureDetonation info, List<PointPtr> points)
	{
		for (int i = 0; i < points.Count; i++)
		{
			if (points[i] != null)
			{
				Point a = (Point) points[i];
				// Removal times follow the neighbour index, and null slots count too. With delay
				// 1000 and step 150, neighbours at indices 2 and 5 are removed at 1300 and 1750.
				int d = delay + step * i;
				standartCombinations.removePointFruitExtended(d, info, a, false);
			}
		}
	}

	/// <summary>
	/// The eight orthogonal and diagonal neighbours in a fixed ring. A neighbour's index here sets
	/// its eating time.
	/// </summary>
	static readonly Point[] eatPointsList = {
		new Point(-1, 0),
		new Point(-1, 1),
		new Point(0, 1),
		new Point(1, 1),
		new Point(1, 0),
		new Point(1, -1),
		new Point(0, -1),
		new Point(-1, -1)
	};

	protected virtual bool canJumpToCell(Cell cell) {
		// A neighbour qualifies only if it holds a fruit of type 1, is not blocked and can be
		// swiped.
		return Cell.hasFruit(cell) && cell.fruit.type == 1 && !cell.blockMovement && Cell.canSwipeCell(cell);
	}

	/// <summary>
	/// eatPoints always gets eight entries aligned with eatPointsList, with null where nothing is
	/// eaten, so each entry's index gives its delay slot. A qualifying neighbour of the eater's
	/// colour is eaten, and any other qualifying neighbour becomes a jump target.
	/// </summary>
	private void getAccessibleForJumpNeighbours(Point currentPoint, out List<Point> jumpPoints, out List<PointPtr> eatPoints, out bool hasEatPoint)
	{
		jumpPoints = new List<Point>();
		eatPoints = new List<PointPtr>();
		hasEatPoint = false;
		foreach (Point p in eatPointsList) {
			Point target = new Point(currentPoint.x + p.x, currentPoint.y + p.y);
			Cell neighbourCell = algorithm.table.getCell(target);
			if (neighbourCell != null && canJumpToCell(neighbourCell)) {
				if(hasTheSameColor(neighbourCell)) {
					eatPoints.Add(new PointPtr(target));
					hasEatPoint = true;
				} else {
					eatPoints.Add(null);
					jumpPoints.Add(target);
				}
			} else {
				eatPoints.Add(null);
			}
		}
	}

	private bool hasTheSameColor(Cell cell) {
		return Cell.getCellColor(cell) == colorEaterConfig._color;
	}

	public override List<AnimationExtension> getAnimationExtensions()
	{
		List<AnimationExtension> list = null;
		
		list = new List<AnimationExtension>();
		list.Add(new ColorEater_BasicAnimation(colorEaterConfig));
		
		return list;
	}

	public override List<DetonationFinishedCallback> getDetonationFinishedCallbacks()
	{
		List<DetonationFinishedCallback> list = base.getDetonationFinishedCallbacks();
		if(list == null) list = new List<DetonationFinishedCallback>();

		list.Add(hook_detonateEverything_finish);
		return list;
	}

	public override List<DetonationStartCallback> getDetonationStartCallbacks()
	{
		List<DetonationStartCallback> list = base.getDetonationStartCallbacks();
		if(list == null) list = new List<DetonationStartCallback>();

		list.Add(hook_detonateEverything_start);
		return list;
	}
}
