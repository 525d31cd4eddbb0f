/*
 * An empty marker component. Only one may be on a GameObject.
 */
using UnityEngine;

namespace Sources.World.Tasks.DeveloperTools
{
    [DisallowMultipleComponent]
    public class CustomDay : MonoBehaviour
    {

    }
}
