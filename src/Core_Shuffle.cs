/*
 * Rearranges the ordinary fruits when the board has no moves. It tries up to 10 random
 * permutations, each applied to the table only long enough to ask for possible moves and then
 * reverted. The first permutation with a move is applied for real, animated and followed by a
 * detonation pass. If all attempts fail, the game runner reports that no moves remain.
 */
using System.Collections.Generic;

public class Core_Shuffle
{
	public const int ShuffleTime = 1000;
	private Algorithm algorithm;
	private ShuffleMatch3Core core;

	public void init(ShuffleMatch3Core newCore)
	{
		this.algorithm = newCore.algorithm;
		this.core = newCore;
	}

	private List<ShuffleReplacement> shufflePrivate()
	{
		List<ShuffleReplacement> result = null;

		// The attempt runs in the loop's iterator, so the condition is checked after each try,
		// giving at most 10 tries.
		for (int i = 0; result == null && i < 10; result = this.shuffleIteration(), i++) {
		}

		return result;
	}

	private List<ShuffleReplacement> shuffleIteration()
	{
		List<ShuffleReplacement> pool = new List<ShuffleReplacement>();
		List<Point> points = new List<Point>();

		this.algorithm.table.forEach(delegate(Cell cell, Point p) {
			if (Cell.canSwipeCell(cell) && cell.showable && cell.fruit != null && cell.fruit.type == 1) {
				ShuffleReplacement pair = new ShuffleReplacement();
				pair.fruit = cell.fruit;
				pair.oldPoint = p;
				pool.Add(pair);
				points.Add(p);
				cell.fruit = null;
			}
		});

		URandom.shuffleArray<Point>(points);

		// pool[i] gets the shuffled points[i]; both lists have the same length, and a fruit may
		// land back on its own cell.
		for (int i = 0; i < points.Count; i++) {
			ShuffleReplacement pair2 = pool[i];
			pair2.newPoint = points[i];
		}

		this.applyReplacements(pool, false);
		List<GameMove> posibleMoves = this.core.findMoves.getAllPossibleMoves();
		// Reverting puts each fruit back at its old point so the table is unchanged when the
		// attempt returns.
		this.applyReplacements(pool, true);

		if (posibleMoves.Count <= 0) {
			return null;
		}

		return pool;
	}

	private void applyReplacements(List<ShuffleReplacement> replacements, bool revert)
	{
		foreach (ShuffleReplacement replacement in replacements) {
			Point p = replacement.newPoint;
			if (revert) {
				p = replacement.oldPoint;
			}

			Cell cell = this.algorithm.table.getCell(p);
			cell.fruit = replacement.fruit;
		}
	}

	private void planShuffleAnimation(int delay, FigureDetonation info, List<ShuffleReplacement> replacements)
	{
		foreach (ShuffleReplacement replacement in replacements) {
			info.addAnimationAction(replacement.oldPoint,
				StateChange.create(CoreStates.ShufflePoint, replacement.oldPoint, ShuffleTime, delay, replacement.fruit.ID, replacement,
					true));
		}

		// One extra ShuffleInfo state goes on the first fruit's point; callers only get here with
		// a non-empty list.
		ShuffleReplacement first = replacements[0];
		info.addAnimationAction(first.oldPoint,
			StateChange.create(CoreStates.ShuffleInfo, first.oldPoint, ShuffleTime, delay, 0, null, false));
	}

	public void shuffle(bool subtractMove, bool startAnimation)
	{
		List<ShuffleReplacement> replacements = this.shufflePrivate();

		if (replacements != null && replacements.Count > 0) {
			this.applyReplacements(replacements, false);
			this.core.detonation.prepareForDetonation(1);
			FigureDetonation feeds = FigureDetonation.createEmpty();
			this.planShuffleAnimation(0, feeds, replacements);
			this.core.calculateDetonation.sendToAnimation(feeds, 0);
			this.core.detonation.startDetonation(false, !subtractMove, !startAnimation, null, null, false, false, 0);
		} else {
			this.core.gameRunner.onNoMoreMoves();
		}
	}
}
