/// <summary>
/// Wraps a delegate that receives percent and completion callbacks; prepare runs the optional start
/// function, and start invokes the delegate, or completes at once when there is none. Completion
/// reports 100 and calls back at most once per instance, since isCallbackCalled is never cleared.
/// </summary>
public class LoadingTaskSimple : LoadingTask {

	private readonly TaskDelegate _main_fn;
	private readonly CallbackVoid _start_fn;
	private bool isCallbackCalled ;

	public static LoadingTaskSimple createEmpty() {
		
		// Calls back inside start, so the task completes synchronously.
		return create(callback => {
			callback();
		});
	}

	public static LoadingTaskSimple create(TaskSimpleDelegate simple) {

		return new LoadingTaskSimple((percents, callback)=>
		{
			simple(() => {
				percents(100);
				callback();
			});
		}, null);
	}
	
	public LoadingTaskSimple(TaskDelegate main_fn, CallbackVoid start_fn = null) {

		_main_fn = main_fn;
		_start_fn = start_fn;
	}
	
	public void prepare() {
		
		if(_start_fn != null)
			_start_fn();
	}

	public void start(CallbackPercents newPercents, CallbackVoid newCallback) {

		if(_main_fn != null) {
			_main_fn(newPercents, () => {
				
				if(!isCallbackCalled) {
					isCallbackCalled = true;
					newPercents(100);
					newCallback();
				}
			});
		} else {

			if(!isCallbackCalled) {
				
				isCallbackCalled = true;
				newPercents(100);
				newCallback();
			}
		}
	}
}
