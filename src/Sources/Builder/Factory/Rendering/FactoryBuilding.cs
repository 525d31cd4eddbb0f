/*
 * Map building for a factory. It names its game object after its id, and on click it runs the
 * optional static hook, opens the factory pop-up when the builder is unlocked, and deselects the
 * active building.
 */
using Sources.Builder.FarmLevel;
using Sources.Builder.Factory.Routes;
using Sources.World.Map.Buildings;
using Sources.World.Map.Entities;

namespace Sources.Builder.Factory.Rendering
{
	public class FactoryBuilding : BuildingBase
	{

		public static CallbackVoid hookOnBuildingClick = null;
		
		protected override void onInit(SerObject isoTransform)
		{
			gameObject.name = "Factory_" + id;
		}


		
		public override AfterClickAction onClick()
		{
			if (hookOnBuildingClick != null)
			{
				hookOnBuildingClick();
			}

			if (FarmLevelManager.Instance.isBuilderUnlocked())
			{
				FactoryRoute.showFactoryPopUp(id, delegate { });
			}
			
			return AfterClickAction.DeselectActiveBuilding;
		}
	}
}
