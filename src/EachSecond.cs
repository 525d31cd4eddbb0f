/*
 * Creates its single instance on first access to Instance and keeps it across scene loads, so the
 * static helpers can start coroutines for classes that are not components. The per-second signal
 * counts scaled frame time, and the pause signal fires both on pausing and on quit.
 */
using System.Collections;
using UnityEngine;

// A scene-independent helper object: runs coroutines for plain classes, fires a signal once a
// second of game time and another when the application is paused or quits.
public class EachSecond : MonoBehaviour
{
    private static EachSecond _instance;

    public SignalVoid signalEachSecond = new SignalVoid();
    public SignalVoid signalOnPause = new SignalVoid();

    private float _elapsed;

    public static EachSecond Instance
    {
        get
        {
            // Unity's == reports a destroyed instance as null, so in that case a fresh object is
            // made.
            if (_instance == null)
            {
                var obj = new GameObject("EachSecond");
                DontDestroyOnLoad(obj);
                _instance = obj.AddComponent<EachSecond>();
            }
            return _instance;
        }
    }

    private void Update()
    {
        _elapsed += Time.deltaTime;
        // A long frame fires the signal once per whole second: 0.4 s carried over plus a 2.3 s
        // frame gives 2.7, so it fires twice and keeps 0.7.
        while (_elapsed >= 1f)
        {
            _elapsed -= 1f;
            signalEachSecond.Invoke();
        }
    }

    private void OnApplicationPause(bool paused)
    {
        // Resuming raises nothing.
        if (paused) signalOnPause.Invoke();
    }

    private void OnApplicationQuit()
    {
        signalOnPause.Invoke();
    }

    public static Coroutine startCoroutine(IEnumerator routine)
    {
        return Instance.StartCoroutine(routine);
    }

    public static void onNextFrame(CallbackVoid callback)
    {
        Instance.StartCoroutine(nextFrame(callback));
    }

    public static void waitSeconds(float seconds, CallbackVoid callback)
    {
        Instance.StartCoroutine(wait(seconds, callback));
    }

    // The wait stops with the object that it runs in.
    public static void waitSecondsInObject(MonoBehaviour owner, float seconds, CallbackVoid callback)
    {
        owner.StartCoroutine(wait(seconds, callback));
    }

    private static IEnumerator nextFrame(CallbackVoid callback)
    {
        yield return null;
        callback();
    }

    private static IEnumerator wait(float seconds, CallbackVoid callback)
    {
        // WaitForSeconds counts scaled time, so while timeScale is 0 the callback keeps waiting.
        yield return new WaitForSeconds(seconds);
        callback();
    }
}
