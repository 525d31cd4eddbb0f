/*
 * Handles dragging a product icon onto a field to plant it. Only fields with canStartGrowing
 * accept the drop, and a drop asks FieldsManager to start growing the dragged product. The icon
 * takes its world renderer from its FieldStartGrowingWidget parent and passes info-panel show and
 * hide calls to it, so parentUi must be that widget.
 */
using System;
using Sources.World.Map.Buildings.UI.DraggableScrollView;
using UnityEngine;
using Sources.Builder.Fields;
using Sources.Builder.Fields.Rendering;
using Sources.Builder.Config;
using Sources.Builder.Barn;
using Sources.Builder.Entities;

namespace Sources.World.Map.Buildings.UI.FieldStartGrowing
{
	public class FieldStartGrowDraggableIcon : FieldDraggableIcon
	{
		[NonSerialized]
		private FieldStartGrowingWidget parent;

		protected override void Start()
		{
			base.Start();

			parent = parentUi as FieldStartGrowingWidget;
			if(parent != null)
			{
				worldRenderer = parent.worldRenderer;
			}
		}

		protected override bool isFieldSuitableForAction(FieldBuilding building)
		{
			return building.canStartGrowing;
		}

		protected override void performActionOnField(FieldBuilding building)
		{
		   var result = FieldsManager.Instance.startGrowing(building.id, activeItem.product);

			// Running short of crystals sends the player to the crystal route and cancels the
			// drag; other results need no handling here.
			if (result == FieldStartGrowResult.NotEnoughResources)
			{
				parent.showNotEnoughCrystals();
				cancelDragAndDestroy();
			}
		}
		protected override void hideInfoWidgets()
		{
			parent.hideInfoWidget();
		}
		protected override void showInfoWidget()
		{
			parent.showInfoWidget(this);
		}
	}
}
