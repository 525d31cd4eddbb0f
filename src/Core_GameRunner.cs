/*
 * Drives a game's lifecycle: it prepares and starts the game, tracks whether an animation
 * calculation is running, and spends and adds moves. On animation end it decides whether the game
 * is won, lost or continues with a hint. While the solver simulates moves, signals are suppressed,
 * moves are not spent and the game never ends.
 */
using Sources.Economics.Boosters;
using UnityEngine;

public class Core_GameRunner
{
	public void init(ShuffleMatch3Core newCore)
	{
		this.algorithm = newCore.algorithm;
		this.core = newCore;
	}

	public void prepareForGame()
	{
		// The Start_Moves5 booster grants five moves before the table is filled.
		if (this.core.boosters.starting_boosters.Contains(Booster.Start_Moves5)) {
			this.core.game_status.addMoves(5);
		}

		this.core.fruitSpawn.fillTableOnStart();
	}

	public void startAnimationCalculation()
	{
		// Guards against overlapping calculations; the flag is cleared only by
		// onAnimationCalculationEnded.
		if (this.calculationActive == false) {
			if (this.core.solver.isSolverStatisticsMode == false) {
				this.algorithm.animation.signalAnimationStarted.Invoke();
			}

			this.calculationActive = true;
		} else {
			Debug.LogWarning("The calculation is already running");
		}
	}

	private bool isGameTaskFinished()
	{
		return this.core.game_status.isTaskDone();
	}

	public void onAnimationEnd()
	{
		// Once bonus scoring has started, animation ends only report the bonus and skip the
		// end-of-game check.
		if (this.bonus_score_added) {
			if (this.core.solver.isSolverStatisticsMode == false) {
				this.core.signalBonusScoreAdded.Invoke();
			}

			return;
		}

		if (this.core.solver.isSolverStatisticsMode == false) {
			this.algorithm.animation.signalAnimationFinished.Invoke();
		}

		if (this.isGameEnd()) {
			this.endTheGame();
		} else {
			this.algorithm.animation.showHint();
			this.algorithm.animation.showTableDirectionAnimation();
		}
	}

	private void endTheGame()
	{
		this.core.input.stopTrackingTouch();
		// Win depends only on the task, so running out of moves on the same turn the task
		// completes still counts as a win.
		bool win = this.isWin();

		if (this.core.solver.isSolverStatisticsMode == false) {
			if (win) {
				this.core.signalWin.Invoke();
			} else {
				this.core.signalLose.Invoke();
			}
		}
	}

	private bool isWin()
	{
		return this.isGameTaskFinished();
	}

	public void addBonusScore()
	{
		this.bonus_score_added = true;
		this.mainLevelFinished = true;
		this.core.detonation.addBonusScore();
	}

	public void startGame()
	{
		// Runs once; a detonation pass happens before and after the starting boosters are added.
		if (this.game_started) {
			return;
		}

		this.game_started = true;
		this.core.detonation.prepareForDetonation(1);
		this.core.detonation.startDetonation(false, true, true, null, null, false, false, 0);
		this.core.boosters.addStartingBoosters();
		this.core.detonation.prepareForDetonation(1);
		this.core.detonation.startDetonation(false, true, false, null, null, false, false, 0);
	}

	public bool isGameEnd()
	{
		if (this.core.solver.isSolverStatisticsMode) {
			return false;
		}

		// Exactly zero moves ends the game, checked before the task.
		if (this.core.game_status.moves == 0) {
			return true;
		}

		return this.isGameTaskFinished();
	}

	public void onUserAction()
	{
		if (this.core.solver.isSolverStatisticsMode == false) {
			this.core.signalSwipe.Invoke();
		}
	}

	public void onNoMoreMoves()
	{
		if (this.core.solver.isSolverStatisticsMode == false) {
			this.core.signalLoseNoMoves.Invoke();
		}
	}

	public void useMove()
	{
		if (this.core.solver.isSolverStatisticsMode == false) {
			this.core.game_status.subtractMoves(1);
		}
	}

	public void onAnimationCalculationEnded()
	{
		this.calculationActive = false;
	}

	public void setAnimation(AnimationInterface animation)
	{
		this.algorithm.setAnimation(animation);
		animation.setTable(this.core.algorithm.table, this.core.level_info);
		animation.setAnimationEndCallback(new CallbackVoid(this.onAnimationEnd));
		animation.setGameStatus(this.core.game_status);
	}

	public void addAdditionalMoves(int moves)
	{
		// Resumes touch tracking, which endTheGame stops.
		this.core.game_status.addMoves(moves);
		this.core.input.user_input.startTrackingTouch();
	}

	public bool calculationActive;
	private bool bonus_score_added;
	public bool mainLevelFinished;
	private bool game_started;
	private Algorithm algorithm;
	private ShuffleMatch3Core core;
}
