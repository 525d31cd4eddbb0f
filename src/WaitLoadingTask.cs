/*
 * A loading task that waits _wait seconds of frame time, reporting the elapsed share as a percent
 * every frame and then 100 and the callback.
 */
using System.Collections;

using UnityEngine;

using Object = UnityEngine.Object;

public class WaitLoadingTask : LoadingTask {
	

	private CallbackPercents _percents;
	private CallbackVoid _callback;
	
	private readonly float _wait = 0.1f;	
	
	/// <summary>
	/// The argument is the whole wait and replaces the 0.1 default.
	/// </summary>
	public WaitLoadingTask(float seconds_per_percent) {
		
		_wait = seconds_per_percent;
	}
	
	public void prepare() {
		
	}
	
	IEnumerator runTask() {
		
		float passed = 0;

		while(passed < _wait) {
			
			// Reported before the frame's delta is added, so the first value is 0; with _wait 2
			// and 0.5 s passed it is 25. A wait of 0 or less skips the loop and completes at once.
			_percents((int)(passed * 100f / _wait));
			yield return 0;
			passed += UnityEngine.Time.deltaTime;
		}

		_percents(100);
		_callback();
	}

	public void start(CallbackPercents newPercents, CallbackVoid newCallback) {

		_percents = newPercents;
		_callback = newCallback;
		
		EachSecond.startCoroutine(runTask());
	}
}
