/*
 * Shows one prize slot's icon and quantity. On request it flies a copy of the icon to a target
 * transform and shrinks it away at the end.
 */
using UnityEngine;

public class DailyBonusPrize : UnityEngine.MonoBehaviour
{
    public CandyLabel quantity;

    public UI2DSprite icon;

    public UnityEngine.Transform flyTo;

    public UTweenable iconNode;
    public UI2DSprite iconFly;

    void Start()
    {
        iconFly.gameObject.SetActive( false );
    }

    public void setIcon ( Sprite newIcon, string newQuantity )
    {
        icon.sprite2D = newIcon;
        iconFly.sprite2D = newIcon;

        quantity.text = newQuantity;
    }


    public void showFlyAnimation ( UTweenManager tween, float duration )
    {
        if ( flyTo == null )
        {
            return;
        }

        iconFly.gameObject.SetActive( true );

        float second = duration;
        // The target is converted into this prize's local space before the move.
        Vector3 position_target = transform.InverseTransformPoint( flyTo.position );
        tween.runAction( iconNode, UTweenAction.MoveTo( second, position_target ) );
        // Runs alongside the move: with a duration of 1, the icon waits 0.8 s, shrinks to zero
        // over 0.2 s and is then removed.
        tween.runAction( iconNode, UTweenAction.DelayTime(second*0.8f).then(UTweenAction.ScaleTo(second*(1.0f-0.8f), 0)).then ( UTweenAction.RemoveFromParent() ) );
    }
}
