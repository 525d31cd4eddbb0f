/*
 * The project's own additions to NGUI, imported project-wide: the size of a label's printed text,
 * and the object under the current touch.
 */
global using NGUI_extension;
using UnityEngine;

namespace NGUI_extension
{
    public static class NGUIExtensions
    {
        public static Vector2 getTextSize(this UILabel label)
        {
            return label.printedSize;
        }

        extension(UICamera)
        {
            public static GameObject lastHitObject
            {
                get { return UICamera.hoveredObject; }
            }
        }
    }
}
