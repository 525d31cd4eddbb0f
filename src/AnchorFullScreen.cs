/*
 * Stretches this object's NGUI rect over a root object by anchoring all four of its edges to that
 * root; AttachToRoot finds this object's NGUI root and passes it to AttachTo, which reads
 * usePadding at call time.
 */
using UnityEngine;

/*
 * Растягивает виджет на весь экран, с возможным паддингом.
 */
[ExecuteInEditMode]
public class AnchorFullScreen : MonoBehaviour {


    public bool usePadding;

    public const float PADDING = 5.0f; 

    public AnchorFullScreen() {

    }

    public void AttachToRoot() {
        GameObject root = NGUITools.GetRoot( this.gameObject );
        AttachTo( root );
    }

    public void AttachTo( GameObject root ) {

        Transform root_transform = root.GetComponent<Transform> ();

        float padding_here = 0;
        if ( usePadding ) {
            padding_here = PADDING;
        }

        UIRect this_rect = GetComponent<UIRect>();

        this_rect.updateAnchors =  UIRect.AnchorUpdate.OnStart;

        // The signed offsets push every edge outward, so with usePadding on the rect overhangs the
        // root by 5 units on each side.
        this_rect.rightAnchor.Set( root_transform, 1.0f, padding_here );
        this_rect.leftAnchor.Set( root_transform, 0.0f, -padding_here );

        this_rect.bottomAnchor.Set( root_transform, 0.0f, -padding_here );
        this_rect.topAnchor.Set( root_transform, 1.0f, padding_here );
        this_rect.ResetAnchors();
    }

}
