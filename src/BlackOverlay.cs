/*
 * Dimming overlay that fades its widget between zero and targetAlpha and forwards clicks only
 * while shown. Awake stretches each targeted anchor five units past its edge, then either
 * deactivates the object or calls show.
 */
using UnityEngine;

public class BlackOverlay : MonoBehaviour
{
    private UIRect myRect;

    [SerializeField]
    private UTweenable node;
    [SerializeField]
    private UTweenManager tween;

    public float targetAlpha = 0.6f;

    private bool _is_shown;

    public bool shownOnCreate;
    [System.NonSerialized]
    public SignalVoid signalOnClick = new SignalVoid();

    /// <summary>
    /// Anchors that are null or have no target are skipped, so those sides keep their layout.
    /// </summary>
    private void setAnchor (UIRect.AnchorPoint anchor, float relative, float value)
    {
        if (anchor != null && anchor.target != null)
        {
            anchor.Set(relative, value);
        }
    }

    private void Awake()
    {
        myRect = GetComponent<UIRect>();

        if (myRect != null)
        {
            setAnchor(myRect.leftAnchor, 0, -5);
            setAnchor(myRect.rightAnchor, 1, 5);
            setAnchor(myRect.bottomAnchor, 0, -5);
            setAnchor(myRect.topAnchor, 1, 5);
        }

        if (!shownOnCreate)
        {
            gameObject.SetActive(false);
        }
        else
        {
            show();
        }
    }

    public void show()
    {
        _is_shown = true;
        gameObject.SetActive(true);
        tween.stopAllActions(node);
        // Any running fade is stopped first, so a quick show and hide do not leave two fades
        // competing; both fades last 0.2 seconds.
        tween.runAction(node, UTweenAction.FadeToWidget(0.2f, targetAlpha), 0);
    }

    public void hide()
    {
        _is_shown = false;
        tween.stopAllActions(node);
        tween.runAction(node, UTweenAction.FadeToWidget(0.2f, 0), 0);
    }

    /// <summary>
    /// Clicks during the fade-out after hide are ignored, because _is_shown is already false.
    /// </summary>
    public void onClick()
    {
        if (_is_shown)
        {
            signalOnClick.Invoke();
        }
    }
    
}
