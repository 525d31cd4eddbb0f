/*
 * Runs tasks one after another, each owning a fixed share of an overall 0 to 100 progress. start
 * takes tasks from the front of the list; when one finishes its share is added and the next starts
 * at once, or on the next frame once LoadingTimer reports this frame's time budget spent. When the
 * list is empty, 100 and the caller's callback are reported.
 */
using System;
using System.Collections.Generic;

public class LoadingTaskList : LoadingTask {

    private int _finished_percents = 0;
    
    private CallbackPercents percents;
    private CallbackVoid callback;
    
    private readonly List<Holder> _pending_tasks = new List<Holder>();
    
    public LoadingTaskList() {
        
    }

    public void addTask(LoadingTask task, int taskPercents) {
        
        var holder = new Holder();
        holder.task = task;
        // Example: shares 30 and 70; when the second task reports 50, overall progress is 30 +
        // round(50 * 0.7) = 65.
        holder.multiplier = taskPercents / 100f;
        holder.percents = taskPercents;

        _pending_tasks.Add(holder);
    }

    public void prepare() {
        
        foreach(var task in _pending_tasks)
            task.task.prepare();
    }
    
    void processNextTask() {

        if(_pending_tasks.Count == 0) {

            percents(100);
            callback();           
        } else {

            var taskHolder = _pending_tasks[0];
            // Tasks are removed as they run, so one start consumes the list.
            _pending_tasks.RemoveAt(0);
            
            processOneTask(taskHolder);
        }
    }
    
    void onTaskPercents(Holder task, int task_percents) {

        if(task != null && percents != null)
            percents(_finished_percents + (int)Math.Round(task_percents * task.multiplier ));
    }
    
    void onTaskFinished(Holder task) {

        _finished_percents += task.percents;
        percents(_finished_percents);

        if(LoadingTimer.isTimeForPause()) {
            LoadingTimer.onNextFrame(processNextTask);
        }
        else
            processNextTask();
    }
    
    void processOneTask(Holder task) {
        
        var lastReportedPercents = -1;

        task.task.start(task_percents => {

            // Repeated values from the same task are not passed on.
            if (task_percents != lastReportedPercents) {

                lastReportedPercents = task_percents;
                onTaskPercents(task, task_percents);
            }
        }, () => {

            onTaskFinished(task);
        });
    }

    public void start(CallbackPercents newPercents, CallbackVoid newCallback) {

        percents = newPercents;
        callback = newCallback;

        LoadingTimer.resetTime();
        processNextTask();
    }

    public static CallbackPercents createModifiedPercent(CallbackPercents percents, int minPercents, int maxPercents) {

        // Maps a child's 0 to 100 onto minPercents..maxPercents: with 20 and 60, 50 gives 20 +
        // round(50 * 0.4) = 40.
        var range = maxPercents - minPercents;
        var multiplier = range / 100f;
        return fullNumber => percents(minPercents + UnityEngine.Mathf.RoundToInt(fullNumber * multiplier));
    }
        
    class Holder {

        public LoadingTask task;
        public float multiplier;
        public int percents;
    }
}
