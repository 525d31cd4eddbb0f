/*
 * Finds every legal move on the current table, and when none exist asks the shuffle to rearrange
 * the fruits. Otherwise it scores each move and hands one of the top-scoring moves to the
 * animation layer as the hint. Nothing is done while the solver is simulating a move.
 */
using System.Collections.Generic;
using UnityEngine;

public class Core_FindMoves
{
	private Algorithm algorithm;
	private ShuffleMatch3Core core;
	public List<GameMove> moves;
	private FindMoves solver;

	public void init(ShuffleMatch3Core newCore)
	{
		this.algorithm = newCore.algorithm;
		this.core = newCore;
		this.solver = new FindMoves(this.core);
	}

	public List<GameMove> getAllPossibleMoves()
	{
		return this.solver.getAllPosibleMoves(this.algorithm.table);
	}

	public void findPossibleMoves()
	{
		if (this.core.solver.isSolverStatisticsMode) {
			return;
		}

		List<GameMove> moves = this.getAllPossibleMoves();
		if (moves.Count == 0) {
			this.core.shuffle.shuffle(false, false);
		} else {
			this.moves = moves;

			foreach (GameMove move in this.moves) {
				this.setMoveScore(move);
			}

			// Ties are kept: a random pick among all moves sharing the highest score becomes the
			// hint.
			int bestScore = moves[0].score;
			foreach (GameMove move in this.moves) {
				if (move.score > bestScore) {
					bestScore = move.score;
				}
			}

			List<GameMove> bestMoves = new List<GameMove>();
			foreach (GameMove move in this.moves) {
				if (move.score == bestScore) {
					bestMoves.Add(move);
				}
			}

			GameMove move2 = URandom.getArrayRandomElement<GameMove>(bestMoves);
			this.algorithm.animation.setHintInfo(move2);
		}
	}

	/// <summary>
	/// A combo counts 10 and each detonated point counts 1, so a combo detonating 3 points scores
	/// 13 and beats a plain move detonating 12.
	/// </summary>
	private void setMoveScore(GameMove move)
	{
		int num = 0;
		if (move.combo) {
			num += 10;
		}

		num += move.detonate.Count;
		move.score = num;
	}
}
