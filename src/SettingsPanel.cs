/*
 * Collapsible settings menu. The open button scales the hidden part up after a 0.3 second delay
 * while the open button shrinks away, and the close button reverses this. Both buttons are
 * disabled while the tweens run. blocked counts outstanding blockPanel calls, and the open button
 * is re-enabled only when it reaches zero.
 */
using UnityEngine;

public class SettingsPanel : MonoBehaviour
{
    public UTweenable hiddenPart;
    public GGButton closeButton;
    public GGButton openButton;
    public GGButton quitButton;

    public UTweenable openButtonTweenable;

    public UTweenManager tween;
    int blocked;

    [System.NonSerialized]
    public SignalVoid signalLeaveLevelClick = new SignalVoid();

    void Start()
    {
        if (hiddenPart != null)
        {
            // The hidden part starts transparent; showOpenSettingPanel makes it opaque and scales
            // it up from zero.
            hiddenPart.setAlphaWidget(0);
            closeButton.signalOnClick.AddListener(hideSettingsPanel);
            openButton.signalOnClick.AddListener(showOpenSettingPanel);
        }

        if (quitButton != null)
        {
            // Clicks on the quit button are forwarded to signalLeaveLevelClick.
            ExtendUnityEvent.AddListener(quitButton.signalOnClick, signalLeaveLevelClick);
        }
    }

    public void hideSettingsPanel()
    {
        if (hiddenPart != null)
        {
            closeButton.isEnabled = false;
            openButton.isEnabled = false;
            tween.runAction(openButtonTweenable, 
                UTweenAction.DelayTime(0.3f).then(
                    UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.4f, 1))
                ).then(UTweenAction.CallFunc (()=>
                {
                    // After the open button returns, it is enabled only if no block is pending.
                    // For example, two blockPanel calls and one unBlockPanel keep it disabled.
                    openButton.isEnabled = blocked == 0;
                })),
                0);
            tween.runAction(hiddenPart,
                UTweenAction.Ease(Easing.EaseInBack, UTweenAction.ScaleTo(0.4f, 0)),
                0);
        }
    }

    private void showOpenSettingPanel ()
    {
        if (hiddenPart != null)
        {
            closeButton.isEnabled = false;
            openButton.isEnabled = false;
            hiddenPart.setAlphaWidget(1);
            hiddenPart.setScale(new Vector2(0, 0));
            tween.runAction(hiddenPart,
                UTweenAction.DelayTime(0.3f).then(
                    UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.4f, 1))
                ).then(UTweenAction.CallFunc(() =>
                {
                    // Only the close button is re-enabled when opening finishes; the open button
                    // stays disabled while it is hidden.
                    closeButton.isEnabled = true;
                })),
                0);
            hiddenPart.gameObject.SetActive(true);
            tween.runAction(openButtonTweenable,
                UTweenAction.Ease(Easing.EaseInBack, UTweenAction.ScaleTo(0.4f, 0)),
                0);
        }
    }

    public void blockPanel ()
    {
        blocked++;
        if (openButton != null)
        {
            openButton.isEnabled = false;
        }
    }

    public void unBlockPanel ()
    {
        // The counter never drops below zero, so extra unblocks are ignored.
        if (blocked > 0) blocked--;

        if (blocked == 0)
        {
            if (openButton != null)
            {
                openButton.isEnabled = true;
            }
        }
    }

    /// <summary>
    /// Setting false adds a block and true removes one, so false, false, true leaves the panel
    /// blocked.
    /// </summary>
    public bool isEnabled
    {
        set
        {
            if (value) unBlockPanel();
            else blockPanel();
        }
    }

}
