/// <summary>
/// Runs two loading tasks at once, started back to back, and reports the integer average of their
/// latest progress; the final 100 and callback fire once both have reported completion.
/// </summary>
public class LoadingTaskParallel : LoadingTask {
    
    private readonly LoadingTask taskA;
    private readonly LoadingTask taskB;
    
    private int taskAPercents;
    private int taskBPercents;

    private bool taskAFinished;
    private bool taskBFinished;

    private CallbackPercents percentsCallback;
    private CallbackVoid finalCallback;
    
    public LoadingTaskParallel(LoadingTask taskA, LoadingTask taskB) {

        this.taskA = taskA;
        this.taskB = taskB;
    }

    public void prepare() {
        
        taskA.prepare();
        taskB.prepare();
    }
    
    void updatePercents() {
        
        // Integer division: A at 50 and B at 25 give 37.
        var result = (taskAPercents + taskBPercents) / 2;
        percentsCallback(result);
    }

    void onTaskFinished() {
        
        // The first finishing task only sets its flag; the call made by the second passes this
        // check.
        if(taskAFinished && taskBFinished) {
            percentsCallback(100);
            finalCallback();
        }
    }

    public void start(CallbackPercents newPercents, CallbackVoid newCallback) {

        percentsCallback = newPercents;
        finalCallback = newCallback;

        // If task A completes synchronously inside its start, its flag is set before B starts.
        taskA.start(percents => {
            
            taskAPercents = percents;
            updatePercents();
        }, () => {
            
            taskAFinished = true;
            onTaskFinished();
        });

        taskB.start(percents => {

            taskBPercents = percents;
            updatePercents();
        }, () => {

            taskBFinished = true;
            onTaskFinished();
        });
    }    
}
