/*
 * Shows the farm name on a building. On init it places the worldRenderer's label above the object
 * at 0.8 of its height, with z lowered by 10; if no label is returned, nothing is shown.
 */
using Sources.World.Map.Buildings;
using Sources.World.Map.Entities;
using Sources.World.Map.Isometry;
using UnityEngine;

namespace Sources.World.Map.Viewer.FarmName
{
    public class FarmNameBuilding : BuildingBase
    {
        private UILabel label;

        protected override void onInit(SerObject obj)
        {
            gameObject.name = "FarmName";
            label = worldRenderer.createFarmNameLabel();
            if (label != null)
            {
                label.text = worldRenderer.worldState.getFarmName();
                Vector3 p = Isometric.IsoToScreen(obj.position + Vector3.up * obj.size.y * 0.8f);
                p.z -= 10;
                label.transform.position = p;
            }
        }
    }
}
