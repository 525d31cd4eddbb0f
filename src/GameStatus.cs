/*
 * Holds one game's running state: moves, score, a score cap and a cloned task list. Every change
 * raises a UnityEvent signal. Score and moves are kept only as XOR with KEY and are converted back
 * in the property getters. Task changes go one of two ways: as a signal for listeners, or applied
 * straight to the task list. setLevelInfo must be called before any task method, because tasks is
 * null until then. After setScoreToCalculatedScore, addScore has no effect.
 */
using UnityEngine;
using UnityEngine.Events;

// EVENT 
[System.Serializable]
public class SignalIntInt : UnityEvent<int, int>
{

}

public class GameStatus
{
	/// <summary>
	/// XOR mask applied to the score and moves fields by their properties.
	/// </summary>
	private const int KEY = 17449141;

	private int _moves;
	private int _score;
	public int MaxScore = MaxScore_NormalLevel;
	public AimList tasks;
	/// <summary>
	/// Cleared by setScoreToCalculatedScore. From then on, addScore is ignored.
	/// </summary>
	private bool canAddScore = true;
	private const int MaxScore_NormalLevel = 150;

	public SignalVoid signalScoreChanged = new SignalVoid();
	public SignalVoid signalMovesChanged = new SignalVoid();
	public SignalIntInt signalTaskChanged = new SignalIntInt();

	public GameStatus() 
	{
		// These go through the properties so the fields hold 0 ^ KEY. If left at the default 0,
		// the fields would read back as KEY.
		score 		= 0;
		moves 		= 0;
	}

	public int score
	{
		get {
            return _score ^ KEY;
        }
        set {
            _score = value ^ KEY;
        }
    }

	public int moves
	{
		get {
            return _moves ^ KEY;
        }
        set {
            _moves = value ^ KEY;
        }
    }

   public void addMoves(int quantity) {
		moves += quantity;
		signalMovesChanged.Invoke();
	}

	public void subtractMoves(int quantity) {
		moves -= quantity;
		// Clamps the count at 0. For example, 2 moves minus 3 gives 0, not -1.
		if (moves < 0) moves = 0;
		signalMovesChanged.Invoke();
	}

	public void setLevelInfo(LevelInfo level) {
		MaxScore = MaxScore_NormalLevel;

		moves = level.moves;

		// Works on a clone, so the level's own task list is never changed by play.
		tasks = level.tasks.clone();
		tasks.start();
	}

	public bool isTaskDone() {
		return tasks.isFinished();
	}

	public void addScore(int scoreDiff) {
		if(canAddScore) {
			score += scoreDiff;
			// A MaxScore of 0 means no cap. Otherwise, for example, 140 + 20 = 160 is cut to the
			// cap of 150.
			if (MaxScore != 0 && score > MaxScore) {
				score = MaxScore;
			}
			signalScoreChanged.Invoke();
		}
	}

	public void setScoreToCalculatedScore(int calculatedScore) {
		canAddScore = false;
		score = calculatedScore;
		signalScoreChanged.Invoke();
	}

	public void changeTaskQuantity(int task_id, int diff, bool signal = true) {
		// With signal false, the quantity changes directly and no event fires. With signal true,
		// only the event fires and tasks are left unchanged here.
		if (!signal) {
			tasks.changeQuantity(task_id, diff);
		} else {
			signalTaskChanged.Invoke(task_id, diff);
		}
	}

	public GameStatus clone() {
		GameStatus gs = new GameStatus();
		gs.score = score;
		gs.moves = moves;
		// The clone gets the current score, moves and a copy of the tasks. MaxScore and
		// canAddScore take the constructor's defaults.
		gs.tasks = tasks.clone();

		return gs;
	}
}
