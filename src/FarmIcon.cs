/*
 * Button wrapper that runs a one-shot hook, raises a click signal and hides its tutorial arrow;
 * createFramIcon must be called to wire up the click.
 */
using UnityEngine;

public class FarmIcon : MonoBehaviour
{
    public SignalVoid signalFramIconClick = new SignalVoid();

    public CallbackVoid hookOnClick = null;
    public TutorialArrow arrow;

    public void
    createFramIcon()
    {
        GetComponent<GGButton>().signalOnClick.AddListener(buttonClick);
    }

    private void
    buttonClick()
    {
        if (hookOnClick != null)
        {
            // The hook is cleared after it runs, so it fires on one click only.
            hookOnClick();
            hookOnClick = null;
        }

        signalFramIconClick.Invoke();

        hideArrow();
    }

    public void
    hideArrow()
    {
        if (arrow != null)
        {
            arrow.gameObject.SetActive(false); // the arrow is no longer needed
        }
    }
}
