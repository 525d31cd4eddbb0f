/*
 * Gathering icon: dragging it over a field that can be gathered collects that field, or opens the
 * full-barn popup and destroys the icon when the barn has no room.
 */
using System;
using Sources.Builder;
using Sources.Builder.Fields;
using Sources.Builder.Fields.Rendering;
using Sources.World.Map.Buildings;
using Sources.World.Map.Buildings.UI;
using Sources.World.Map.Buildings.UI.DraggableScrollView;
using Sources.World.Map.Viewer;
using UnityEngine;

namespace Sources.World.Map.Buildings.UI.FieldGather
{
	public class FieldGatherDraggableIcon : FieldDraggableIcon
	{
		[NonSerialized]
		private FieldGatherWidget parent;

		protected override void Start()
		{
			base.Start();
			// If the parent UI is not a FieldGatherWidget, parent stays null and worldRenderer is
			// left unset.
			parent = (parentUi as FieldGatherWidget);
			if (parent != null)
			{
				this.worldRenderer = parent.worldRenderer;
			}
		}

		protected override bool isFieldSuitableForAction(FieldBuilding building)
		{
			return building.canGather;
		}

		protected override void performActionOnField(FieldBuilding building)
		{
			if (!FieldsManager.Instance.isEnoughPlaceToCollect(building.id))
			{
				parent.showFullBarnPopUp();
				cancelDragAndDestroy();
			}
			else
			{
				FieldsManager.Instance.collectFromField(building.id);
			}
		}

		protected override void hideInfoWidgets()
		{

		}

		protected override void showInfoWidget()
		{

		}
	}
}
