/*
 * Keeps one shared object that survives scene loads and carries the common UTweenManager. The
 * first read of Instance creates the object, the IsoSorting component and the tween manager, and
 * later reads return that same instance.
 */
using UnityEngine;

namespace Sources.World.Map.Isometry
{
    public class IsoSorting : MonoBehaviour
    {
        private static IsoSorting _instance;
        public UTweenManager tween;

        public static IsoSorting Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("IsoSorting");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<IsoSorting>();
                    _instance.tween = go.AddComponent<UTweenManager>();
                }
                return _instance;
            }
        }
    }
}
