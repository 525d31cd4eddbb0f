/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;

namespace Sources.World.Map.Viewer.UI
{
    public class EditingArrow : MonoBehaviour
    {
    }
}
