/*
 * Makes chocolate spread: when a user-initiated detonation clears something but no chocolate, one
 * new chocolate layer is added next to existing chocolate or a maker. The start hook arms
 * listening, onLayerRemoved records any chocolate removal, and the finish hook decides whether to
 * spread. Spreading tries the cell grown last, then scans the whole table, and picks a random
 * orthogonal neighbour holding a swipeable fruit of type 1. has_chocolate is cleared once no
 * source is found and no maker exists, so later moves skip the check.
 */
using System.Collections.Generic;

public class Chocolate_AlgorithmExtension : Layers_AlgorithmExtension
{
	public Chocolate_AlgorithmExtension(StandartLayers.Config config) : base(config)
	{
	}

	/// <summary>
	/// Called by ChocolateMaker_AlgorithmExtension.init; from then on, cells with this layer count
	/// as chocolate sources.
	/// </summary>
	public void enableChocolateMaker(int layer_id)
	{
		has_chocolate_maker = true;
		chocolate_maker_layer = layer_id;
	}

	public override void init()
	{
		base.init();
		
		// Sets has_chocolate if any cell already holds chocolate at level start; it is not cleared
		// here.
		algorithm.table.forEach(delegate(Cell cell, Point p)
		{
			if (cell == null)
			{
				return;
			}
			if (cell.getLayer(rules.layerId) > 0)
			{
				has_chocolate = true;
			}
		});
	}

	public override void addLayerSinglePoint(int delay, FigureDetonation info, Point p, Cell cell, int layers_diff, bool removeFruit, bool notify_statistics)
	{
		base.addLayerSinglePoint(delay, info, p, cell, layers_diff, removeFruit, notify_statistics);
		// Any added chocolate, including spread, keeps the spread hooks active.
		has_chocolate = true;
	}

	protected override void onLayerRemoved(int delay, FigureDetonation info, Point point, Cell cell, bool is_neighboor, int remaining)
	{
		// Only removals during a watched move count; position and remaining layers are ignored, so
		// a partial hit on chocolate counts too.
		if (listening_move)
		{
			chocolate_detonated = true;
		}
	}

	private void hook_detonateEverything_start(bool user_initiaded)
	{
		// With nothing to spread from, the move is not watched at all; rounds not started by the
		// user leave the flags as they are.
		if (has_chocolate || has_chocolate_maker)
		{
			if (user_initiaded)
			{
				listening_move = true;
				chocolate_detonated = false;
			}
		}
	}

	private bool hook_detonateEverything_finish(bool has_something_detonated)
	{
		// Example: a user swap that clears three fruits but no chocolate spreads one chocolate; a
		// swap that clears nothing, or that hits chocolate, does not.
		if (listening_move && has_something_detonated && !chocolate_detonated)
		{
			placeNewChocolate();
		}
		
		// Reset on every finish, so there is at most one spread per armed start.
		listening_move = false;
		return false;
	}

	private void placeNewChocolateInPoint(List<Point> candidates)
	{
		Point randomElement = URandom.getArrayRandomElement(candidates);
		last_chocolate_created = new PointPtr(randomElement);
		// The new chocolate is scheduled for when the last planned task ends.
		int lastTaskEndTime = algorithm.taskPlanner.getLastTaskEndTime();
		int delay = lastTaskEndTime;
		List<Point> list = new List<Point>();
		list.Add(randomElement);
		addLayer(delay, list, true, true);
	}

	private bool hasChocolateSource(Cell cell)
	{
		if (cell != null)
		{
			if (cell.getLayer(rules.layerId) > 0)
			{
				return true;
			}
			// Maker cells count as sources only after enableChocolateMaker.
			if (has_chocolate_maker && cell.getLayer(chocolate_maker_layer) > 0)
			{
				return true;
			}
		}
		return false;
	}

	private bool canPlaceChocolate(Cell cell)
	{
		// Only a fruit of type 1 that can be swiped may be covered.
		if (Cell.hasFruit(cell) && cell.fruit.type == 1 && Cell.canSwipeCell(cell))
		{
			return true;
		}
		return false;
	}

	private List<Point> getPointExpandCandidates(Point point)
	{
		List<Point> result = new List<Point>();
		Table table = algorithm.table;
		Cell cell = table.getCell(point);
		
		if (hasChocolateSource(cell))
		{
			// Set even when no neighbour qualifies, so placeNewChocolate can tell a boxed-in
			// source from no source at all.
			chocolate_found = true;
			
			foreach (Point neighbor in CellNeighbors)
			{
				Point point2 = new Point(point.x + neighbor.x, point.y + neighbor.y);
				Cell cell2 = table.getCell(point2);
				if (cell2 != null && canPlaceChocolate(cell2))
				{
					result.Add(point2);
				}
			}
		}
		
		return result;
	}

	private void placeNewChocolate()
	{
		List<Point> candidates = new List<Point>();
		
		chocolate_found = false;
		
		if (last_chocolate_created != null)
		{
			// Fast path from the last placed chocolate; if it was removed or is boxed in,
			// candidates stays empty and the full scan runs.
			candidates = getPointExpandCandidates((Point)last_chocolate_created);
		}
		
		if (candidates.Count == 0)
		{
			algorithm.table.forEach(delegate(Cell cell, Point point)
			{
				List<Point> pointExpandCandidates = getPointExpandCandidates(point);
				
				if (pointExpandCandidates != null && pointExpandCandidates.Count > 0)
				{
					// A cell next to two sources is added twice, which doubles its chance of being
					// picked.
					candidates.AddRange(pointExpandCandidates);
				}
			});
		}
		
		if (candidates.Count > 0)
		{
			placeNewChocolateInPoint(candidates);
		}
		else if (!chocolate_found && !has_chocolate_maker)
		{
			has_chocolate = false;
		}
	}

	public override List<DetonationStartCallback> getDetonationStartCallbacks()
	{
		List<DetonationStartCallback> obj = base.getDetonationStartCallbacks();
		
		// The base may return null; a new list is used then.
		if (obj == null)
		{
			obj = new List<DetonationStartCallback>();
		}
		
		obj.Add(hook_detonateEverything_start);
		
		return obj;
	}

	public override List<DetonationFinishedCallback> getDetonationFinishedCallbacks()
	{
		List<DetonationFinishedCallback> obj = base.getDetonationFinishedCallbacks();
		
		if (obj == null)
		{
			obj = new List<DetonationFinishedCallback>();
		}
		
		obj.Add(hook_detonateEverything_finish);
		
		return obj;
	}

	private bool has_chocolate;

	private bool has_chocolate_maker;

	private bool listening_move;

	private bool chocolate_detonated;

	private int chocolate_maker_layer;

	/// <summary>
	/// Null until the first spread; afterwards the cell that was spread into last.
	/// </summary>
	private PointPtr last_chocolate_created;

	private bool chocolate_found;

	/// <summary>
	/// Orthogonal offsets only; diagonal cells never receive chocolate.
	/// </summary>
	private static readonly Point[] CellNeighbors = new Point[]
	{
		new Point(0, 1),
		new Point(0, -1),
		new Point(1, 0),
		new Point(-1, 0)
	};
}
