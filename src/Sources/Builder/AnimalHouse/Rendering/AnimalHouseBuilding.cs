// An animal house on the map: a tap opens its pop-up through AnimalHouseRoute once the house is
// unlocked (the cowshed by task 114, the others with the builder).
using Sources.Builder.AnimalHouse.Routes;
using Sources.World.Map.Buildings;
using Sources.World.Map.Entities;

namespace Sources.Builder.AnimalHouse.Rendering
{
    public class AnimalHouseBuilding : BuildingBase
    {
        public static CallbackVoid hookOnBuildingClick = null;

        protected override void onInit(SerObject obj)
        {
            gameObject.name = "AnimalHouse_" + id;
        }

        public override AfterClickAction onClick()
        {
            if (hookOnBuildingClick != null)
                hookOnBuildingClick();

            if (AnimalHouseManager.Instance.isBuildingUnlocked(id))
                AnimalHouseRoute.showAnimalHousePopUp(id, () => { });

            return AfterClickAction.DeselectActiveBuilding;
        }
    }
}
