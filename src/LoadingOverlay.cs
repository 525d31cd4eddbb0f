
/*
 * Reference-counted loading spinner: the first show raises the panel to the top depth, spins the
 * inner part forever, scales the outer part in and shows the black overlay; later shows only
 * count. Each hide lowers the count, and the one that reaches zero hides the overlay, shrinks the
 * outer part and then calls cooldown to deactivate everything.
 */
using UnityEngine;

public class LoadingOverlay : MonoBehaviour
{
    [SerializeField]
    private UTweenManager tween;
    
    [SerializeField]
    private UTweenable loadingInner;
    [SerializeField]
    private UTweenable loadingOuter;

	[SerializeField] private UIPanel panel;
    [SerializeField]
    private BlackOverlay overlay;

    /// <summary>
    /// Number of show calls not yet matched by a hide; two shows and one hide leave 1 and keep the
    /// overlay up.
    /// </summary>
    private int shown = 0;

    private void Awake()
    {
        if(shown == 0)
            gameObject.SetActive(false);
        loadingOuter.setScale(new Vector2(0, 0));
    }

    public void show()
    {
	    if(this != null)
        	gameObject.SetActive(true);


        // With any reference unset, show returns here without raising the counter, although the
        // object is already active.
        if(loadingOuter == null || tween == null || this.panel == null || overlay == null)
            return;
        if(0 == shown)
        {
            gameObject.SetActive(true);
            loadingOuter.gameObject.SetActive(true);

            // Clears any tween still running on these parts, such as the shrink a recent hide
            // started.
            tween.stopAllActions(loadingInner);
            tween.stopAllActions(loadingOuter);

            this.panel.depth = GameScene.TopMostDepth;

            tween.runAction(loadingInner, UTweenAction.RepeatForever(UTweenAction.Ease(Easing.EaseInOut, UTweenAction.RotateBy(2, 810))));
            tween.runAction(loadingOuter, UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.8f, 1)));
            overlay.show();
        }
        ++shown;
    }

    public void hide()
    {
        if(shown == 0)
            return;
        --shown;
        if(shown < 0)
            shown = 0;
        if(0 == shown)
        {
            overlay.hide();
            tween.stopAllActions(loadingOuter);
            tween.runAction(loadingOuter, UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.3f, 0)).then(UTweenAction.CallFunc(() => cooldown())));
        }
    }

    private void cooldown()
    {
        // Rechecked because a show may have run during the 0.3 second shrink.
        if(0 == shown)
        {
            tween.stopAllActions(loadingInner);
            tween.stopAllActions(loadingOuter);
            loadingOuter.setScale(new Vector2(0, 0));
            gameObject.SetActive(false);
            loadingOuter.gameObject.SetActive(false);
        }
    }
}
