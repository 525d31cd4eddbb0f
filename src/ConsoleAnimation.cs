/*
 * Headless animation for Core_Solver and for runs without rendering: nothing is drawn; each
 * AnimationEnd change calls the end callback once its start time (ms) has passed, so the board goes on.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConsoleAnimation : AnimationInterface
{
    private CallbackVoid endCallback;
    private GameStatus gameStatus;
    private readonly List<int> pendingEnds = new List<int>();
    private readonly List<float> dueTimes = new List<float>();

    public override void setAnimationEndCallback(CallbackVoid callback)
    {
        endCallback = callback;
    }

    public override void setGameStatus(GameStatus status)
    {
        gameStatus = status;
    }

    public override void addStateChange(StateChange state_change)
    {
        if (state_change.newState == SystemStates.AnimationEnd)
        {
            pendingEnds.Add(state_change.startTime);
        }
    }

    public override void addScoreSolver(int score)
    {
        if (gameStatus != null)
        {
            gameStatus.addScore(score);
        }
    }

    public override void startAnimation()
    {
        foreach (int ms in pendingEnds)
        {
            dueTimes.Add(Time.time + ms * TasksQueue.FrameTime);
        }
        pendingEnds.Clear();
    }

    void Update()
    {
        for (int i = 0; i < dueTimes.Count; i++)
        {
            if (dueTimes[i] <= Time.time)
            {
                dueTimes.RemoveAt(i);
                if (endCallback != null)
                {
                    endCallback();
                }
                return;
            }
        }
    }
}
