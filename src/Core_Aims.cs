/*
 * Schedules the show and hide animations of level aims in their slots and credits collected items
 * to them. init must come before startGame, which reads the core's task list and table, keeps one
 * timeline cursor per active slot and fixes the table point that collected items fly towards.
 * Before each animation pass, hookBeforeAnimationStart resets the cursors, queues hide tasks for
 * finished slots and then show tasks for empty slots, each staggered by AimDelay. onAimIsCollected
 * lowers the quantity of the first matching unfinished aim and attaches a fly animation to the
 * detonation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AimsTaskInfo
{
	/// <summary>
	/// Slot the animation targets; for hide tasks aimPart stays null.
	/// </summary>
	public int slotId;
	public AimPart aimPart;

	public AimsTaskInfo(int id, AimPart aimPart = null)
	{
		slotId = id;
		this.aimPart = aimPart;
	}
}

public class AimTaskCollected
{
	public AimPart task;
	/// <summary>
	/// Quantity change given to the task: -1 normally, or the part's scoreModeMultiplier in
	/// multitask mode.
	/// </summary>
	public int diff;

	public AimTaskCollected(AimPart task, int diff)
	{
		this.task = task;
		this.diff = diff;
	}
}

public class Core_Aims
{
	// start and finish times are near, so the other
	// tasks will have enough time to perform in between them

	public const int AimAppearTime = 600;
	public const int AimDisappearTime = 3100;
	public const int AimDelay = 150;

	public const int FlyDuration_Base = 300;
	public const int FlyDuration_OneY = 100;

	ShuffleMatch3Core core;
	AimList tasks;

	/// <summary>
	/// Per-slot cursor in ms relative to the current action's start; a hide and a later show in the
	/// same slot are chained by advancing it.
	/// </summary>
	int[] aimDelays;
	/// <summary>
	/// Count of shows queued in this pass; each one adds another AimDelay of stagger to the next.
	/// </summary>
	int delay_creation;
	int delay_destruction;
	/// <summary>
	/// Set after the first show pass; in multitask mode it stops all later slot filling, since
	/// nothing here resets it.
	/// </summary>
	bool aim_created;
	Point arrive_point;

	public Core_Aims()
	{
	}

	public void startGame()
	{
		tasks = core.game_status.tasks;
		aimDelays = new int[tasks.maxActive];
		// x = -3 lies three columns left of x = 0; y is 65% of the height, e.g. height 10 gives
		// FloorToInt(6.5) = 6.
		arrive_point = new Point(-3, Mathf.FloorToInt(core.algorithm.table.height * 0.65f));
		if (core.algorithm.table.direction_backModifier != null)
			arrive_point = new Point(core.algorithm.table.direction_backModifier(arrive_point));
	}

	// values are relative to the start of this action

	void clearDelays(int value)
	{
		for(int i=0; i<aimDelays.Length; i++)
			aimDelays[i] = value;
		delay_destruction = 0;
		delay_creation = 0;
	}

	public void init(ShuffleMatch3Core newCore)
	{
		core = newCore;
	}

	void hideAimInSlot(int id)
	{
		tasks.removeFromSlot(id);

		// Example: the third slot hidden in a pass (delay_destruction 2) starts 300 ms after the
		// base delay, and the cursor then moves AimDisappearTime further.
		aimDelays[id] += (delay_destruction * AimDelay);
		delay_destruction ++;

		int start_delay = aimDelays[id];
		aimDelays[id] += AimDisappearTime;

		StateChange stateChange = StateChange.createNoPoint(CoreStates.AimHide, AimDisappearTime, 0, 0, new AimsTaskInfo(id));

		core.algorithm.taskPlanner.addTasksWithDelayAsLastTimeframe(start_delay, new List<StateChange> { stateChange });
	}

	void assignNewAimIntoSlot(int id)
	{
		AimPart aim = tasks.assignNextPartIntoSlot(id);
		// A null aim means no part was assigned, so neither the cursor nor the stagger counter
		// moves.
		if(aim != null)
		{
			aimDelays[id] += (delay_creation * AimDelay);
			delay_creation ++;

			int start_delay = aimDelays[id];
			aimDelays[id] += AimAppearTime;

			StateChange stateChange = StateChange.createNoPoint(CoreStates.AimShow, AimAppearTime, 0, 0, new AimsTaskInfo(id, aim));

			core.algorithm.taskPlanner.addTasksWithDelayAsLastTimeframe(start_delay, new List<StateChange> { stateChange });
		}
	}

	// hide aim if its finished

	void pepareHideFinishedAims()
	{
		// Single-task mode hides each finished slot on its own; multitask mode hides only slot 0,
		// and only once the whole list is finished.
		if(tasks.multitask == false)
		{
			List<int> removeIds = tasks.getFinishedSlotsIds();
			for(int i=0; i<removeIds.Count; i++)
			{
				// find aim
				hideAimInSlot(removeIds[i]);
			}
		}
		else
		{
			if(tasks.isFinished() == true)
			{
				hideAimInSlot(0);
			}
		}
	}

	// show new aims

	void prepareShowNextAims()
	{
		if(tasks.multitask == true && aim_created == true)
			return;

		List<int> freeSlotsIds = tasks.getEmptySlotsIds();
		for(int i=0; i<freeSlotsIds.Count ; i++)
		{
			assignNewAimIntoSlot(freeSlotsIds[i]);
		}

		aim_created = true;
	}

	public void hookBeforeAnimationStart(int delay)
	{
		// Hides run first because removeFromSlot empties the slot, so the show pass refills it
		// with a show that starts after the hide on that slot's cursor.
		clearDelays(delay);
		pepareHideFinishedAims();
		prepareShowNextAims();
	}
		
	int getFlyDuration(Point p)
	{
		Point diff = new Point(arrive_point.x - p.x, arrive_point.y - p.y);
		// Chebyshev distance: from (2,6) to (-3,6) it is 5, giving 300 + 5 * 100 = 800 ms.
		int bigNumber = Math.Max(Math.Abs(diff.x), Math.Abs(diff.y));
		return FlyDuration_Base + bigNumber * FlyDuration_OneY;
	}

	public HashSet<int> getActiveFruitColorsAims()
	{
		List<AimPart> activeAims = tasks.activeAims;
		// Multitask mode looks at every aim part, not just those in active slots.
		if (tasks.multitask)
			activeAims = tasks.aimParts;
		HashSet<int> res = new HashSet<int>();
		foreach(AimPart part in activeAims)
		{
			// Tag 0 stands for no tag and is left out.
			if (part.taskTag != 0)
				res.Add(part.taskTag);
		}
		return res;
	}
	public bool hasAimWithType(int taskType)
	{
		List<AimPart> activeAims = tasks.activeAims;
		if (tasks.multitask)
			activeAims = tasks.aimParts;
		foreach (AimPart part in activeAims)
		{
			if (part.taskType == taskType)
				return true;
		}
		return false;
	}

	public void onAimIsCollected(int delay, FigureDetonation info, Point p, int task_id, int task_tag = 0)
	{
		// After the main level has finished, collections change nothing.
		if (core.gameRunner.mainLevelFinished)
			return;

		List<AimPart> activeAims = tasks.activeAims;
		if (tasks.multitask)
			activeAims = tasks.aimParts;

		foreach (AimPart part in activeAims)
		{
			if (part != null && part.taskType == task_id)
			{
				// A task_tag of 0 matches a part with any tag.
				if (task_tag == 0 || task_tag == part.taskTag)
				{
					if (!part.isFinished())
					{
						int scoreDiff = -1;
						if (tasks.multitask)
							scoreDiff = part.scoreModeMultiplier;

						core.game_status.changeTaskQuantity(part.partId, scoreDiff, false);

						StateChange stateChange = StateChange.create(CoreStates.AimCollect, p, getFlyDuration(p), delay, 0, new AimTaskCollected(part, scoreDiff));
						info.addAnimationAction(p, stateChange);

						// Only the first matching unfinished part is credited for each collection.
						return;
					}
				}
			}
		}
	}
}
