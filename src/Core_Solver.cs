/*
 * Simulates a single move to measure its effect. startSimulation saves the live table, game
 * status, animation and input, then swaps in clones of the table and status, a console animation
 * and an empty input. It also raises the flag that other core parts check to suppress signals and
 * move spending. While the swipe plays out, the on* and add* callbacks collect counts, and
 * finishSimulation wipes the clone and restores everything. getMoveStatistics wraps one swipe
 * between these two calls, which must always come as a pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Progress of one aim during the simulated move.
/// </summary>
public class AimStats
{
	public AimPart aim;
	public int collectedByMove;
	public int remaining;
	public int total;
}

public class MoveDownStats
{
	public MoveDownInfo info;
	public float averageHeight;
	public float averageBlocked;
	public float averageNotMovable;
}

/// <summary>
/// Everything recorded for one simulated move; forceLose is set when solverForceLose was called
/// during it.
/// </summary>
public class SolverMoveStatistics
{
	public List<AimStats> aimStats = new List<AimStats>();
	public List<AimPart> finishedOrders = new List<AimPart>();
	public Dictionary<int, int> fruitCreated = new Dictionary<int, int>();
	public Dictionary<int, LayerStats> layersStats = new Dictionary<int, LayerStats>();
	public Dictionary<string, MoveDownStats> moveDownStats = new Dictionary<string, MoveDownStats>();
	public List<int> timersRemaining = new List<int>();
	public AimList tasks;
	public bool forceLose;
}

/// <summary>
/// Per-layer totals; both counts are kept non-negative.
/// </summary>
public class LayerStats
{
	public LayerInfo layerInfo;
	public int added;
	public int removed;
}

public class Core_Solver
{
	public void init(ShuffleMatch3Core newCore)
	{
		this.algorithm = newCore.algorithm;
		this.core = newCore;
	}

	/// <summary>
	/// The holder object and its components are static and created lazily, so every simulation
	/// reuses them.
	/// </summary>
	private static GameObject getHolder()
	{
		if (_holder == null) {
			_holder = new GameObject();
		}

		return _holder;
	}

	private static AnimationInterface getConsoleAnimation()
	{
		if (_console_animation == null) {
			_console_animation = getHolder().AddComponent<ConsoleAnimation>();

			_console_animation.setAnimationEndCallback(delegate() {
			});
		}

		return _console_animation;
	}

	private static ShuffleMatch3Input getEmptyInput()
	{
		if (_empty_input == null) {
			_empty_input = getHolder().AddComponent<EmptyInput>();
		}

		return _empty_input;
	}

	public void startSimulation()
	{
		this.algorithm.taskPlanner.noAnimationMode = true;
		this.isSolverStatisticsMode = true;
		this.original_table = this.algorithm.table;
		this.original_animation = this.algorithm.animation;
		this.original_user_input = this.core.input.user_input;
		this.original_game_status = this.core.game_status;
		this.fruitCreatedByType = new Dictionary<int, int>();
		this.layersStats = new Dictionary<int, LayerStats>();
		this.moveDownStats = new Dictionary<string, MoveDownStats>();
		this.timerFruits = new List<int>();
		this.algorithm.animation = getConsoleAnimation();
		this.core.input.user_input = getEmptyInput();
		// Only the clones are changed during the simulation; the originals stay intact for
		// restoring and for comparing aims afterwards.
		this.algorithm.table = this.original_table.clone();
		this.core.game_status = this.original_game_status.clone();
		this.core.fallDown.rebuildCache();

		if (MoveDown_AlgorithmExtension.Instance != null) {
			this.originalFruitOnTable = MoveDown_AlgorithmExtension.Instance.getOriginalFruitOnTable();
		}
	}

	/// <summary>
	/// Drops the clone's references cell by cell; it is called only on the simulated table.
	/// </summary>
	private void releaseMemory(Table table)
	{
		foreach (Cell cell in table.cells) {
			cell.activeLayers = null;
			cell.activeMultiLayers = null;
			cell.fruit = null;
		}

		table.direction_backModifier = null;
		table.direction_modifier = null;
		table.direction_rotateAnchorPoint = null;
		table.direction_widthHeight = null;
		table.cells = null;
	}

	public void finishSimulation()
	{
		this.algorithm.taskPlanner.noAnimationMode = false;
		this.isSolverStatisticsMode = false;
		// The clone must be released before the original table is put back, or the live table
		// would be wiped.
		this.releaseMemory(this.algorithm.table);
		this.algorithm.table = this.original_table;
		this.algorithm.animation = this.original_animation;
		this.core.input.user_input = this.original_user_input;
		this.core.game_status = this.original_game_status;
		this.core.fallDown.rebuildCache();

		// -1 means no value was saved at start, so nothing is restored.
		if (MoveDown_AlgorithmExtension.Instance != null && this.originalFruitOnTable != -1) {
			MoveDown_AlgorithmExtension.Instance.setOriginalFruitOnTable(this.originalFruitOnTable);
		}
	}

	private void getAimStats(SolverMoveStatistics result, AimList new_tasks, AimList old_tasks)
	{
		// In multitask mode one aggregate entry is built from total and collected scores.
		// Otherwise aims are compared index by index with the original list, and only aims whose
		// remaining count changed are reported. For example, remaining 5 becoming 2 while
		// collected goes from 3 to 6 yields collectedByMove 3, and an aim reaching 0 is also
		// listed as finished.
		if (new_tasks.multitask) {
			AimStats aimInfo = new AimStats();
			AimPart bossAimInfo = new_tasks.createBossAimsInfo();
			aimInfo.aim = bossAimInfo;
			aimInfo.total = new_tasks.totalScore;
			aimInfo.remaining = new_tasks.totalScore - new_tasks.scoreCollected;
			aimInfo.collectedByMove = new_tasks.scoreCollected - old_tasks.scoreCollected;
			result.aimStats.Add(aimInfo);
			result.tasks = new_tasks;
		} else {
			List<AimPart> aims = new_tasks.aimParts;
			List<AimPart> aims2 = old_tasks.aimParts;

			for (int i = 0; i < aims.Count; i++) {
				AimPart aim = aims[i];
				AimPart aim2 = aims2[i];

				if (aim.remaining != aim2.remaining) {
					AimStats aimInfo2 = new AimStats();
					aimInfo2.aim = aim;
					aimInfo2.collectedByMove = aim.collected - aim2.collected;
					aimInfo2.remaining = aim.remaining;
					aimInfo2.total = aim.totalOriginal;
					result.aimStats.Add(aimInfo2);

					if (aim.remaining == 0) {
						result.finishedOrders.Add(aim);
					}
				}
			}

			result.tasks = new_tasks;
		}
	}

	private SolverMoveStatistics getLastMoveStatistics()
	{
		SolverMoveStatistics info = new SolverMoveStatistics();
		this.getAimStats(info, this.core.game_status.tasks, this.original_game_status.tasks);
		info.fruitCreated = this.fruitCreatedByType;
		info.layersStats = this.layersStats;
		info.moveDownStats = this.moveDownStats;
		info.timersRemaining = this.timerFruits;
		return info;
	}

	public void onFruitCreated(Fruit f)
	{
		if (this.isSolverStatisticsMode) {
			Int32 type = f.type;

			// Counts created fruits by type, starting each new type at 1.
			if (!this.fruitCreatedByType.ContainsKey(type)) {
				this.fruitCreatedByType[type] = 1;
			} else {
				this.fruitCreatedByType[type]++;
			}
		}
	}

	public void addMoveDownStats(MoveDownStats stats)
	{
		if (this.isSolverStatisticsMode && stats != null) {
			// Keyed by feature name, so a later report for the same feature replaces the earlier
			// one.
			this.moveDownStats[stats.info.featureName] = stats;
		}
	}

	public void addTimerFruitInfo(int till_detonation)
	{
		if (this.isSolverStatisticsMode) {
			this.timerFruits.Add(till_detonation);
		}
	}

	public void onLayerChanged(LayerInfo info, int diff)
	{
		if (this.isSolverStatisticsMode) {
			int layerId = info.layerId;

			if (!this.layersStats.ContainsKey(layerId)) {
				var layerInfo = new LayerStats();
				layerInfo.layerInfo = info;
				this.layersStats[layerId] = layerInfo;
			}

			// Removals are stored as positive numbers: a diff of -3 adds 3 to removed, and a diff
			// of 2 adds 2 to added.
			if (diff < 0) {
				this.layersStats[layerId].removed -= diff;
			} else {
				this.layersStats[layerId].added += diff;
			}
		}
	}

	public void solverForceLose()
	{
		this.force_lost = true;
	}

	public SolverMoveStatistics getMoveStatistics(GameMove move)
	{
		this.startSimulation();
		// Cleared before the swipe, so only a solverForceLose during this move sets forceLose.
		this.force_lost = false;
		this.core.swipe.swipe(move.swipe, move.to);
		SolverMoveStatistics result = this.getLastMoveStatistics();

		if (this.force_lost) {
			result.forceLose = true;
		}

		this.finishSimulation();
		return result;
	}

	private static ConsoleAnimation _console_animation = null;
	public bool isSolverStatisticsMode;
	private Algorithm algorithm;
	private ShuffleMatch3Core core;
	private Table original_table;
	private AnimationInterface original_animation;
	private ShuffleMatch3Input original_user_input;
	private GameStatus original_game_status;
	private Dictionary<int, int> fruitCreatedByType;
	private Dictionary<int, LayerStats> layersStats;
	private Dictionary<string, MoveDownStats> moveDownStats;
	private List<int> timerFruits;
	private static EmptyInput _empty_input;
	private static GameObject _holder;
	private bool force_lost;
	private int originalFruitOnTable = -1;
}
