/*
 * Building component that starts hidden after setup, names itself by its id, and on click raises
 * signalOnClick and requests deselecting the active building.
 */
using UnityEngine;
using Sources.World.Map.Buildings;
using Sources.World.Map.Entities;

public class GrowUpEventBuilding : BuildingBase 
{
	public SignalVoid signalOnClick = new SignalVoid();

	protected override void onInit(SerObject isoTransform)
	{
		name = "GrowUpEventNest_" + id;
		changeView(false);
	}

	public override AfterClickAction onClick()
	{
		signalOnClick.Invoke();
		return AfterClickAction.DeselectActiveBuilding;
	}

	public void changeView(bool isGrowUpEventNow)
	{
		gameObject.SetActive(isGrowUpEventNow);
	}
}
