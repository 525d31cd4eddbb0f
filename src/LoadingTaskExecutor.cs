/// <summary>
/// Runs a loading task by calling prepare and then start, with overloads that pass no-op callbacks
/// for progress, completion or both.
/// </summary>
public static class LoadingTaskExecutor {

	public static void execute(LoadingTask task, CallbackPercents callbackPercents, CallbackVoid callback) {
		
		task.prepare();
		task.start(callbackPercents, callback);
	}

	public static void execute(LoadingTask task, CallbackVoid callback) {
		execute(task, (p) => {}, callback);
	}

	public static void execute(LoadingTask task) {
		execute(task, (p) => {}, () => {});
	}
}
