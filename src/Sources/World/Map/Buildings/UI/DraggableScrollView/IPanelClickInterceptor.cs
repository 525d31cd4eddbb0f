/*
 * Contract for a panel that can switch click interception on or off and expose its tween manager,
 * screen size and transform.
 */
using UnityEngine;

namespace Sources.World.Map.Buildings.UI.DraggableScrollView
{
    public interface IPanelClickInterceptor
    {
        void setClickInterseptionEnabled(bool isClickInterseptionEnabled);

        UTweenManager getTween();
        Vector2 getScreenSize();
        Transform getTransform();
    }
}
