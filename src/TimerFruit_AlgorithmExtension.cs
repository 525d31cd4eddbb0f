/*
 * Runs countdown ("timer") fruits. A fruit's count is stored in its line direction, and
 * timerLineDirections[0..9] maps each count to its direction. When a user-initiated detonation
 * starts, a flag is set. When that detonation finishes with success, every timer fruit counts down
 * once. A fruit that reaches zero forces a loss and is replaced by a normal fruit, and detonate
 * states are queued. All quantity and detonate states are added after the last planned task, so
 * TimerFruit_BasicAnimation plays them once the board has settled.
 */
using System.Collections.Generic;

/// <summary>
/// The payload of a quantity-change state: the new count and the line direction that encodes it.
/// </summary>
public class TimerFruit_AnimationInfo
{
	public int newCount;
	public int newLineDirection;
}

public class TimerFruit_AlgorithmExtension : CustomFruit_AlgorithmExtension {

	/// <summary>
	/// Durations and delay for the queued states. The move-erasing detonation gets the long
	/// duration so its fly animation has time to play.
	/// </summary>
	private const int QuantityUpdateDuration = 150;
	private const int TimerDetonateDuration = 2000;
	private const int TimerSimpleDetonateDuration = 200;
	private const int TimerDetonateDelay = 100;

	/// <summary>
	/// Shared between the start and finish hooks. is_going_to_fly marks that a user-started
	/// detonation is running, and timer_exploded limits the move-erasing detonation to one fruit.
	/// </summary>
	bool is_going_to_fly = false;
	bool timer_exploded = false;

	/// <summary>
	/// A static reverse map from line direction to count. It is built once and shared by all
	/// instances.
	/// </summary>
	static Dictionary<int, int> lineDirectionToCount = null;

	public TimerFruit_AlgorithmExtension() : base (getFruitConfig()) {
		// Built on the first construction. The static getFruitTimerCount needs an instance to
		// exist first.
		if (lineDirectionToCount == null)
		{
			lineDirectionToCount = new Dictionary<int, int>();
			for(int i = 0; i <= 9; i++)
			{
				lineDirectionToCount[TimerFruitFeature.timerLineDirections[i]] = i;
			}
		}
	}

	/// <summary>
	/// The config makes timer fruits detonatable but not as neighbours, lets them remove bottom
	/// layers and be replaced automatically, and counts them toward the "AimFruits" task.
	/// </summary>
	static CustomFruit_Config getFruitConfig() {
		CustomFruit_Config config = new CustomFruit_Config ();
		config.allowDetonation = true;
		config.detonateAsNeigboor = false;
		config.extensionId = TimerFruitFeature.timerFruitExtensionId;
		config.featureName = "TimerFruit";
		config.fruitType = TimerFruitFeature.timerFruitType;
		config.removeBottomLayers = true;
		config.allowAutoReplacement = true;
		config.aim = FeatureManager.Instance.getTaskTypeByName ("AimFruits");
		config.taskTag_color = true;

		return config;
	}

	/// <summary>
	/// A line direction that is not in the map gives 10, one more than the highest mapped count.
	/// </summary>
	public static int getFruitTimerCount(Fruit f)
	{
		int lineDirection = f.lineDirection;
		if (lineDirectionToCount.ContainsKey(lineDirection))
		{
			return lineDirectionToCount[lineDirection];
		}
		return 10;
	}

	public static int getLineDirectionsByCount(int count)
	{
		// Counts at or above the table size all map to entry 9. For example, 10 maps to the same
		// direction as 9.
		if (count < TimerFruitFeature.timerLineDirections.Count)
		{
			return TimerFruitFeature.timerLineDirections[count];
		}
		return TimerFruitFeature.timerLineDirections[9];
	}

	protected virtual void hook_detonateEverything_start(bool user_iniated) {
		// Detonations not started by the user leave the flag unchanged, so cascades do not count
		// down timers.
		if (user_iniated) {
			is_going_to_fly = true;
			timer_exploded = false;
		}
	}

	protected virtual bool hook_detonateEverything_finish(bool booh) {
		// Timers count down only once per user action: the flag is cleared here, and only a
		// successful finish (booh) counts them down.
		if (is_going_to_fly && booh) {
			is_going_to_fly = false;

			bool fruit_found = false;
			int fruit_type = TimerFruitFeature.timerFruitType;
			var tasks = new List<StateChange> ();
			algorithm.table.forEach( delegate(Cell cell, Point point) {
					if (cell != null && cell.fruit != null && cell.fruit.type == fruit_type) {
						// The count goes down by one and stops at zero. For example, a fruit at 10
						// (unmapped) goes to 9 and is stored as timerLineDirections[9].
						int fruit_cnt = getFruitTimerCount(cell.fruit);
						fruit_cnt--;
						if (fruit_cnt < 0) {
							fruit_cnt = 0;
						}
						core.solver.addTimerFruitInfo(fruit_cnt);
						fruit_found = true;

						TimerFruit_AnimationInfo quantity_info = new TimerFruit_AnimationInfo();
						quantity_info.newCount = fruit_cnt;
						quantity_info.newLineDirection = getLineDirectionsByCount(fruit_cnt);
						// The new count is written into the fruit at once, so later reads see it
						// before the animation runs.
						cell.fruit.lineDirection = quantity_info.newLineDirection;

						// Update fruit quantity
						StateChange upd = StateChange.create(TimerFruitFeature.StateChangeQuantity, point, QuantityUpdateDuration, 0, cell.fruit.ID, quantity_info, true);
						tasks.Add(upd);

						// Detonate fruit - add "detonate/flashout" state
						Fruit clone_fruit = new Fruit(algorithm.NextID, cell.fruit.color, StandartFruitType.Normal, FruitLineDirection.None);
						// At zero, the solver is told that the game is lost, and the timer fruit
						// is swapped for a normal fruit with a new ID.
						if (fruit_cnt == 0) {
							core.solver.solverForceLose();

							StateChange detonate = null;
							// Only the first expired timer, and only while moves remain, gets the
							// move-erasing detonation. Any others use the short plain detonation.
							if (core.game_status.moves > 0 && !timer_exploded) {
								// Detonate Timerfruit agains moves
								timer_exploded = true;
								detonate = StateChange.create(TimerFruitFeature.StateDetonateAndEraseMoves, point, TimerDetonateDuration, TimerDetonateDelay, cell.fruit.ID, clone_fruit, true);
							} else {
								detonate = StateChange.create(TimerFruitFeature.StateDetonate, point, TimerSimpleDetonateDuration, TimerDetonateDelay, cell.fruit.ID, clone_fruit, true);
							}
							// The cell now holds the clone, and the detonate state carries the
							// clone so the animation can draw it.
							cell.fruit = clone_fruit;
							tasks.Add(detonate);
						}
					}
				}
			);

			if (tasks.Count > 0) {
				// Add changes if necessary
				int last_time_frame = algorithm.taskPlanner.getLastTaskEndTime();
				// The tasks are added after the last planned task ends, so the updates wait for
				// the current animations.
				algorithm.taskPlanner.addTasksWithDelayAsLastTimeframe(last_time_frame, tasks);
			}

			// Reports whether any timer fruit was on the board.
			return fruit_found;
		} else {
			// Any other finish clears the flag and reports no timer activity.
			is_going_to_fly = false;
			return false;
		}
	}

	#region overrides ------------------------------------

	public override List<AnimationExtension> getAnimationExtensions() {
        List<AnimationExtension> anims = new List<AnimationExtension> ();
		anims.Add (new TimerFruit_BasicAnimation (config));
		return anims;
	}

	public override List<DetonationStartCallback> getDetonationStartCallbacks() {
		// The base callbacks are kept and this hook is added to them. A null base list is replaced
		// with an empty one.
		var cb = base.getDetonationStartCallbacks ();
		if (cb == null) {
			cb = new List<DetonationStartCallback> ();
		}
		cb.Add (hook_detonateEverything_start);
		return cb;
	}

	public override List<DetonationFinishedCallback> getDetonationFinishedCallbacks() {
		var cb = base.getDetonationFinishedCallbacks ();
		if (cb == null) {
			cb = new List<DetonationFinishedCallback> ();
		}
		cb.Add (hook_detonateEverything_finish);
		return cb;
	}

	#endregion

}
