using UnityEngine;

// A label that counts down to an end time (ms) and signals once when the time is up.
public class TextTimer : MonoBehaviour
{
    public UILabel label;
    public SignalVoid signalTimeIsUp = new SignalVoid();

    private long _timeEnd;
    private bool _running;

    public void setTimeEnd(long timeEnd)
    {
        _timeEnd = timeEnd;
        _running = true;
        updateTime();
    }

    private void OnEnable()
    {
        EachSecond.Instance.signalEachSecond.AddListener(updateTime);
    }

    private void OnDisable()
    {
        EachSecond.Instance.signalEachSecond.RemoveListener(updateTime);
    }

    private void updateTime()
    {
        if (!_running) return;
        long left = _timeEnd - TimeUtilsMS.Now;
        if (label != null) label.text = TimeFormatMS.formatTime(left);
        if (left <= 0)
        {
            _running = false;
            signalTimeIsUp.Invoke();
        }
    }
}
