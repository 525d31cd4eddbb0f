/*
 * Collects board state changes keyed by start time, then startTasks schedules each group on the
 * tween manager's timer. A change with newState 1 ends the run and fires animation_end_callback,
 * and every other change goes to onStateChangeStart.
 */
using System.Collections.Generic;

public class TasksQueue
{
    public delegate void StartStateChange(StateChange change);

    public CallbackVoid animation_end_callback;

    readonly UTweenManager tween;

    /// <summary>
    /// Start times are multiplied by this value, so a startTime of 500 is delayed by 0.5 seconds.
    /// </summary>
    public const float FrameTime = 0.001f;

    public StartStateChange onStateChangeStart;

    public SortedDictionary<int, List<StateChange>> pendingStates = new SortedDictionary<int, List<StateChange>>();

    public int lastStateDelay;

    public TasksQueue(UTweenManager tween)
    {
        this.tween = tween;
    }

    public void addStateChange(StateChange change)
    {
        if(!pendingStates.ContainsKey(change.startTime))
            pendingStates[change.startTime] = new List<StateChange>();

        pendingStates[change.startTime].Add(change);
    }

    void planList(int delay, List<StateChange> states)
    {
        tween.delayTime(delay * FrameTime, () =>
        {
            this.lastStateDelay = delay;
            // Changes that follow an end marker in the same group are still dispatched, and
            // onStateChangeStart must be set before any change other than an end marker fires.
            foreach (StateChange change in states)
            {
                if (change.newState == 1)
                    taskHasEnded();
                else
                    this.onStateChangeStart(change);
            }
        });
    }

    /// <summary>
    /// Keys come out of the SortedDictionary in ascending order. The map is cleared once all groups
    /// are scheduled, so later changes start a fresh batch.
    /// </summary>
    public void startTasks()
    {
        foreach (int i in pendingStates.Keys)
        {
            planList(i, pendingStates[i]);
        }

        pendingStates.Clear();
    }

    void taskHasEnded()
    {
        pendingStates.Clear();

        if (animation_end_callback != null)
            animation_end_callback();
    }
}
