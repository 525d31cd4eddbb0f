/*
 * Turns a delegate that builds a coroutine from a percent callback into a LoadingTaskCoroutine,
 * run through EachSecond unless a MonoBehaviour is passed.
 */
using System.Collections;

using UnityEngine;

public class LoadingTaskCoroutineSimple : LoadingTaskCoroutine {

	public delegate IEnumerator PercentsRoutine(CallbackPercents percents);

	private readonly PercentsRoutine routine;
	
	public LoadingTaskCoroutineSimple(PercentsRoutine routine, MonoBehaviour executeAt = null) : base(executeAt) {

		this.routine = routine;
	}

	protected override IEnumerator taskCoroutine(CallbackPercents percents) {
		yield return routine(percents);
	}
	
	private static IEnumerator asyncSkipFrame(CallbackPercents percents)
	{
		yield return null;  
	} 
	/// <summary>
	/// The routine yields once, so the task waits one frame and then reports 100.
	/// </summary>
	public static LoadingTaskCoroutineSimple createSkipFrame() {
		
		return new LoadingTaskCoroutineSimple(asyncSkipFrame);
	} 
}
