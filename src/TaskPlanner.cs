/*
 * Schedules state changes on a shared timeline so that work on a cell starts only after the last
 * blocking timeframe recorded for it. Callers first get a shift from getMinStartDelay or one of
 * its variants. They then add the tasks with that shift, which records each cell's new end frame
 * and forwards the task to algorithm.animation. startAnimation closes the batch with an end marker
 * and resets all recorded times. In noAnimationMode the delays are zero and tasks are not
 * forwarded.
 */
using System.Collections.Generic;

public struct Timeframe { // Отрезок времени
	public int from;
	public int to;

	public Timeframe(int from, int to) {
		this.from = from;
		this.to = to;
	}

	public int duration => to - from;
}

public class TaskPlanner { // Планирование задач
	/// <summary>
	/// Holds the end frame of the last blocking timeframe for each cell, created on first lookup by
	/// getTime.
	/// </summary>
	private readonly Dictionary<Point, CellTime> _cells_wait = new Dictionary<Point, CellTime>();
	public bool noAnimationMode;

	private int lastTaskEndFrame;
	private const int animationEndAfterLast = 50;

	public Algorithm algorithm;

	public TaskPlanner() { }

	private CellTime getTime(Point p) {
		if (!_cells_wait.ContainsKey(p))
			_cells_wait[p] = new CellTime();

		return _cells_wait[p];
	}

	private void applyLastTimeframe(Point p, Timeframe timeframe, bool is_blocking_task) {
		// Если событие блокирующее - в протиаввном случаи - бесплатно
		if (is_blocking_task) getTime(p).applyLastTimeframe(timeframe);
		// Non-blocking tasks still push the overall end frame, which decides when the end marker
		// fires.
		if (timeframe.to > lastTaskEndFrame) lastTaskEndFrame = timeframe.to;
	}

	public int getLastTaskEndTime() {
		return lastTaskEndFrame;
	}

	public void startAnimation() { // Запуск анимации
		// For example, if the last task ends at 400, AnimationEnd is scheduled at 450.
		int animationEndFrame = lastTaskEndFrame + animationEndAfterLast;
		algorithm.animation.addStateChange(StateChange.createNoPoint(SystemStates.AnimationEnd, 0, animationEndFrame));

		algorithm.animation.startAnimation();
		algorithm.onAnimationCalculationEnded();
		// Resetting here makes the next batch start its timing from frame zero.
		lastTaskEndFrame = 0;
		_cells_wait.Clear();
	}

	private int getMinStartDelay(Point p, int start_delay) {
		var cell_time = getTime(p);
		int maxFrame = cell_time.maxFrame;

		// For example, if a cell is busy until 300, a start at 100 needs 200 more frames and a
		// start at 350 needs none.
		if (start_delay >= maxFrame)
			return 0;

		return maxFrame - start_delay;
	}

	public int getMinDelayForPoint(Point p, int startDelay) {
		return getMinStartDelay(p, startDelay);
	}

	private int getMinStartDelay(StateChange task) {
		if (task.noPoint)
			return 0;

		int start_delay = task.startTime;
		return getMinStartDelay(task.point, start_delay);
	}

	public int getMinStartDelay(List<StateChange> tasks, int pause_before_start = 0) { // Вычисление задержки перед смещением
		if (noAnimationMode)
			return 0;
		
		// An empty list still returns the requested pause.
		if (tasks.Count == 0)
			return pause_before_start;

		// The largest per-task delay wins, so every task can shift by one shared amount; tasks
		// without a point contribute 0.
		int result = getMinStartDelay(tasks[0]);

		for (int i = 1; i < tasks.Count; i++) {
			int delay = getMinStartDelay(tasks[i]);

			if (delay > result)
				result = delay;
		}

		return result + pause_before_start;
	}

	public int getMinStartDelayDictionary(Dictionary<Point, Timeframe> active_points) {
		if (noAnimationMode) return 0;
		if (active_points.Count == 0) return 0;

		int result = 0;

		foreach (var t in active_points) {
			var active_start_delay = t.Value.from;
			int min_delay = getMinStartDelay(t.Key, active_start_delay);
			if (min_delay > result) result = min_delay;
		}

		return result;
	}

	private class CellTime {
		public int maxFrame;

		public void applyLastTimeframe(Timeframe time) {
			// Установка задачи в конец очереди
			maxFrame = time.to;
		}
	}

	public void addTasksWithDelayAsLastTimeframe(int start_delay, List<StateChange> tasks) { // Добавление задачи с задержкой
		if (noAnimationMode) return;
		// Добавление смещения в очередь задач
		foreach (var task in tasks) {
			// This changes the task itself. With start_delay 200, a task at 50 lasting 100 becomes
			// 250 to 350, and its cell is busy until 350.
			task.startTime += start_delay;
			var timeTask = new Timeframe(task.startTime, task.endTime);

			if (!task.noPoint) 
				applyLastTimeframe(task.point, timeTask, task.isBlockingTask);

			algorithm.animation.addStateChange(task);
		}
	}

	public void addTaskWidthDelayAndCustomTimeframes(int start_delay, StateChange task, Dictionary<Point, Timeframe> custom_timeframes) {
		// Добавление задачи с задержкой с ручным заданием времени прост-ва
		if (noAnimationMode) return;
		task.startTime += start_delay;

		foreach (var custom_timeframe in custom_timeframes) {
			var p = custom_timeframe.Key;
			var time = custom_timeframe.Value;
			// Timeframe is a struct, so shifting this copy leaves the dictionary values unchanged.
			time.from += start_delay;
			time.to += start_delay;

			// The cells and their times come from custom_timeframes, not from the task's own
			// point.
			applyLastTimeframe(p, time, task.isBlockingTask);
		}

		algorithm.animation.addStateChange(task);
	}
}
