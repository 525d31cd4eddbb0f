/*
 * Describes one scheduled state transition, either for a cell point or for no cell, with a start
 * time and duration in units of 1/1000 second. Instances come only from the two factories, and the
 * planner later shifts startTime.
 */
using UnityEngine;

// Переход в ходе работы
public class StateChange {
	public int detonationId; // id взрыва
	public int newState; // Новое состояние
	public int startTime; // Стартовое время
	public int duration; // Продолжительность
	public Point point; // Положение ячейки
	public bool noPoint;
	public int textureId;
	public object argument;
	/// <summary>
	/// Blocking changes reserve their cell in the planner, while non-blocking ones only extend the
	/// overall end time.
	/// </summary>
	public bool isBlockingTask = true;

	private StateChange() { }

	public static StateChange create(int state, Point point, int duration = 0, int startTime = 0, int textureId = 0, object argument = null, bool isBlockingTask = true) {
		// Создание объекта состояний
		return new StateChange {
			newState = state,
			point = point,
			duration = duration,
			startTime = startTime,
			textureId = textureId,
			argument = argument,
			isBlockingTask = isBlockingTask
		};
	}

	public static StateChange createNoPoint(int state, int duration = 0, int startTime = 0, int textureId = 0, object argument = null, bool isBlockingTask = true) {
		return new StateChange {
			newState = state,
			noPoint = true,
			duration = duration,
			startTime = startTime,
			textureId = textureId,
			argument = argument,
			isBlockingTask = isBlockingTask		
		};
	}

	public const int FPS = 1000;
	public const float FrameTime = 1f / FPS;

	public int endTime => startTime + duration;
	/// <summary>
	/// With 1000 units per second, a duration of 200 gives a durationTime of 0.2 seconds.
	/// </summary>
	public float durationTime => duration * FrameTime;
}
