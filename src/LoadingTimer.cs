/*
 * Keeps loading work within a per-frame time budget of 40 ms. The stopwatch restarts the first
 * time isTimeForPause or resetTime runs in a new frame, and isTimeForPause turns true once the
 * budget is used. onNextFrame collects callbacks and starts a single coroutine per batch that
 * waits a frame and then runs them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;


using UnityEngine;

using Debug = UnityEngine.Debug;

public static class LoadingTimer {

    /// <summary>
    /// True in debug builds only; DEBUG_LOADING separately switches on the wait log in
    /// nextFrameWorker.
    /// </summary>
    public static readonly bool SHOW_LOADING_PROFILING = true && !isRelease;
    public static readonly bool DEBUG_LOADING = false;

    static int lastTimeDetectedFrameId = -1;
    const float MAX_MILLISECONDS_FOR_LOADING = 40.0f;
    static readonly long MAX_TIMER_TICKS_FOR_LOADING;

    static readonly Stopwatch stopwatch;

    static List<CallbackVoid> nextFrameCallbacks = new List<CallbackVoid>();
    static bool nextFramePlanned = false;

    static LoadingTimer() {
        
        stopwatch = new Stopwatch();
        // Budget in stopwatch ticks: with a frequency of 10,000,000 per second, 40 ms is 400,000
        // ticks.
        MAX_TIMER_TICKS_FOR_LOADING = (long)(Stopwatch.Frequency * MAX_MILLISECONDS_FOR_LOADING / 1000.0f);
    }
    
    static bool isRelease {
        
        get { return !Debug.isDebugBuild; }
    }

    public static bool isTimeForPause() {
        
        if(lastTimeDetectedFrameId != Time.frameCount)
            resetTime();

        if(stopwatch.ElapsedTicks >= MAX_TIMER_TICKS_FOR_LOADING) {
            return true;
        }

        return false;
    }

    public static void resetTime() {
        
        // Frame guard: later calls in the same frame leave the running stopwatch alone.
        if(lastTimeDetectedFrameId != Time.frameCount) {
            
            lastTimeDetectedFrameId = Time.frameCount;
            stopwatch.Reset();
            stopwatch.Start();   
        }
    }


    static IEnumerator nextFrameWorker() {

        if (DEBUG_LOADING) {
            Debug.Log ("LoadingTimer::waitingForNextFrame");
        }
        yield return getPauseBreak();
            
        // Cleared before the batch runs, so callbacks that queue more work start a new worker.
        nextFramePlanned = false;
        if (nextFrameCallbacks.Count > 0) {
                
            var pendings = nextFrameCallbacks; 
            // Swapped out before invoking, so callbacks added meanwhile go to the next batch; an
            // exception from one callback is logged and the rest still run.
            nextFrameCallbacks = new List<CallbackVoid> ();

            foreach (var callback in pendings) {

                try
                {
                    callback.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
            
    }

    public static void onNextFrame(CallbackVoid callback) {
        
        if (callback != null) {
            
            nextFrameCallbacks.Add (callback);
            if (!nextFramePlanned) 
            {
                nextFramePlanned = true;
                EachSecond.startCoroutine (nextFrameWorker ());
            }
        }
    }
    
    public static IEnumerator getPauseBreak() {

        if (Debug.isDebugBuild) {
            // Debug builds warn when the frame has taken over 1.5 times the budget, that is 60 ms.
            if(stopwatch.ElapsedTicks > MAX_TIMER_TICKS_FOR_LOADING * 1.5f) {
                Debug.LogWarning("[LoadingTimer] Loading step taking too long: " + stopwatch.ElapsedMilliseconds + "ms");
            }   
        }
        
        yield return null;
        // Runs in the next frame, so the stopwatch restarts for it.
        resetTime();
    }
}
