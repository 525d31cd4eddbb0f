/*
 * Base for loading tasks written as coroutines: start wraps taskCoroutine so that, once it
 * finishes, 100 percent and the completion callback are reported, and runs it on the given
 * MonoBehaviour or, when none was given, through EachSecond.
 */
using System.Collections;

using UnityEngine;

public class LoadingTaskCoroutine : LoadingTask {
    
    private readonly MonoBehaviour executeAt;
    
    protected LoadingTaskCoroutine(MonoBehaviour executeAt = null) {

        this.executeAt = executeAt;
    }

    protected virtual IEnumerator taskCoroutine(CallbackPercents percents) {
        // Yielding null in Unity waits one frame, so a subclass without an override completes a
        // frame later.
        return null;
    }

    public void prepare() {
        
    }

    IEnumerator startAsync(CallbackPercents newPercents, CallbackVoid newCallback) {
            
        yield return taskCoroutine(newPercents);
        newPercents(100);
        newCallback();
    }
            
    public void start(CallbackPercents newPercents, CallbackVoid newCallback) {
            
        var i = startAsync(newPercents, newCallback);
        if(this.executeAt != null)
            this.executeAt.StartCoroutine(i);
        else
            EachSecond.startCoroutine(i);
    }
}
