using UnityEngine;

namespace Sources.World.Map.Isometry
{
    public static class Isometric
    {
        // A tile of 1 iso unit is 1 screen unit wide and 0.5 high; iso y is the height.
        public static Vector3 IsoToScreen(Vector3 iso)
        {
            return new Vector3((iso.x - iso.z) * 0.5f, (iso.x + iso.z) * 0.25f + iso.y * 0.5f, iso.x + iso.z);
        }

        // The inverse on the ground plane (iso y = 0).
        public static Vector3 ScreenToIso(Vector3 screen)
        {
            return new Vector3(screen.x + 2f * screen.y, 0f, 2f * screen.y - screen.x);
        }
    }
}
