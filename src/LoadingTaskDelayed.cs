/*
 * Defers building a loading task until start: each start calls the creator, then prepares and
 * starts the new task with the caller's callbacks; prepare here does nothing.
 */
using UnityEngine;

public class LoadingTaskDelayed : LoadingTask {
    
    public delegate LoadingTask LoadingTaskCreator();
    
    private readonly LoadingTaskCreator creator;

    public LoadingTaskDelayed(LoadingTaskCreator creator) {

        this.creator = creator;
    }

    public void prepare() {
    }

    public void start(CallbackPercents newPercents, CallbackVoid newCallback) {
        
        var task = creator();
        task.prepare();
        task.start(newPercents, newCallback);
    } 
}
