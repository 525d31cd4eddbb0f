// A POST through the engine's WWW that a coroutine can yield on; it stops waiting when the reply
// is in or when the timeout (wall-clock seconds) has passed, which sets timedOut.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class TimeoutWWW : IEnumerator
{
    private readonly WWW _www;
    private readonly Stopwatch _clock = Stopwatch.StartNew();
    private readonly float _timeout;

    public bool timedOut { get; private set; }

    public TimeoutWWW(string url, byte[] body, Dictionary<string, string> headers, float timeout)
    {
        _timeout = timeout;
        _www = new WWW(url, body, headers);
    }

    public string error
    {
        get { return _www.isDone ? _www.error : null; }
    }

    public byte[] bytes
    {
        get { return _www.isDone ? _www.bytes : null; }
    }

    public string text
    {
        get { return _www.isDone ? _www.text : null; }
    }

    public object Current
    {
        get { return null; }
    }

    public bool MoveNext()
    {
        if (_www.isDone)
            return false;
        if (_clock.Elapsed.TotalSeconds >= _timeout)
        {
            timedOut = true;
            return false;
        }
        return true;
    }

    public void Reset()
    {
    }
}
