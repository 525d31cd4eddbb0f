/*
 * Barn building on the map. On init it names its game object "Barn", and when clicked it opens the
 * barn popup.
 */
using Sources.Builder.FarmLevel;
using Sources.Builder.Barn.Routes;
using Sources.World.Map.Buildings;
using Sources.World.Map.Entities;

namespace Sources.Builder.Barn.Rendering
{
	public class BarnBuilding :  Sources.World.Map.Buildings.BuildingBase
	{
		protected override void onInit(SerObject isoTransform)
		{
			gameObject.name = "Barn";
		}

		public override BuildingBase.AfterClickAction onClick()
		{
			// Before the builder is unlocked, a click opens nothing but still deselects the
			// building.
			if (FarmLevelManager.Instance.isBuilderUnlocked())
			{
				BarnRoute.showBarnPopUp(() => { });
			}

			return BuildingBase.AfterClickAction.DeselectActiveBuilding;
		}
	}
}
