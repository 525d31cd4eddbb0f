/*
 * Widget for gathering from a field. show slides it in and fills the strip with a single unlocked
 * item with no icon; hide slides it out and removes it, while softHide slides it out but keeps it.
 * Static hooks let outside code react when it becomes visible or starts hiding.
 */
using System.Collections.Generic;
using Sources.Builder;
using Sources.Builder.Barn.Routes;
using Sources.Builder.Entities;
using Sources.Builder.Fields;
using Sources.Builder.Fields.Rendering;
using Sources.World.Map.Buildings;
using Sources.World.Map.Buildings.UI;
using Sources.World.Map.Buildings.UI.DraggableScrollView;
using UnityEngine;

namespace Sources.World.Map.Buildings.UI.FieldGather
{
	public class FieldGatherWidget : BuildingUI
	{
		public static CallbackVoid hookOnWidgetHide;

		public static CallbackVoid hookOnWidgetVisible = null;

		public DraggableIconsScrollView scrollView;

		private bool disableActions = false;

		public FieldGatherWidget()
		{

		}

		public override BuildingUIType getType()
		{
			return BuildingUIType.FieldGather;
		}

		public override void setDepth(int depth)
		{
			scrollView.setDepth(depth);
		}

		public override void show()
		{
			defaultShowAnimation(hookOnWidgetVisible);
			showAvailableProducts();
		}

		public override void hide()
		{
			if (hookOnWidgetHide != null)
			{
				hookOnWidgetHide();
			}
			defaultHideAnimation(true);
			parentPanel.setClickInterseptionEnabled(false);
		}

		public override void softHide()
		{
			if (hookOnWidgetHide != null)
			{
				hookOnWidgetHide();
			}
			defaultHideAnimation(false);
		}

		private void showAvailableProducts()
		{
			DraggableIconsScrollView.Item item = new DraggableIconsScrollView.Item
			{
				argument = null,
				icon = null,
			    isLocked = false
			};
			List<DraggableIconsScrollView.Item> items = new List<DraggableIconsScrollView.Item>();
			items.Add(item);

            // The panel must be set before initItems, because each spawned icon reads its tween
            // and screen size from it.
            scrollView.setTouchInterseptPanel(parentPanel);
			scrollView.initItems(items);
		}

		public void showFullBarnPopUp()
		{
			// Only the first call on a given widget opens the route; later calls return at once.
			if (disableActions)
			{
				return;
			}

			disableActions = true;
			worldRenderer.setActiveBuilding(null, BuildingUIType.None);

			// The lock keeps click interception on until the route's callback unlocks it, whatever
			// the result.
			parentPanel.lockClickInterseptor();
			BarnIsFullRoute.startFullBarnRoute(delegate(bool success)
			{
				parentPanel.unlockClickInterseptor();
			});
		}

		public override void refresh()
		{
			
		}
	}
}
