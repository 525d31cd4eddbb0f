/*
 * Drives the panel that lists products that can be planted on a field. show plays the show
 * animation, fills the scroll view from FieldsManager and picks a layout state sized to the item
 * count. Dragged icons call showInfoWidget and hideInfoWidget, which reuse one FieldProductInfo,
 * point it at the dragged icon's parent and raise the panel depth while it is visible.
 * showNotEnoughCrystals closes the building UI and blocks clicks until the crystal route reports
 * back.
 */
using System;
using System.Collections.Generic;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using Sources.Builder.Fields;
using Sources.Builder.Fields.Routes;
using Sources.DeveloperTools.StateLayout;
using Sources.World.Map.Buildings.UI.DraggableScrollView;
using UnityEngine;

namespace Sources.World.Map.Buildings.UI.FieldStartGrowing
{
	public class FieldStartGrowingWidget : BuildingUI
	{
		/// <summary>
		/// When true, locked products are left out of the list; when false they are kept with
		/// isLocked set.
		/// </summary>
		public static bool hideLockedItems = false;
		
		[StateLayoutEnum]
		public enum Mode
		{
			/// <summary>
			/// Each value equals an item count, so a count from 1 to 6 is cast straight to a Mode;
			/// Items6Scroll covers counts above MAX_ITEMS.
			/// </summary>
			Items1 = 1,
			Items2 = 2,
			Items3 = 3,
			Items4 = 4,
			Items5 = 5,
			Items6 = 6,
			Items6Scroll = 7,
		}
		const int MAX_ITEMS = 6;

		public static CallbackVoid hookOnWidgetVisible;
		public static CallbackVoid hookOnWidgetHide;

		/// <summary>
		/// Once set, later showNotEnoughCrystals calls return early; nothing in this class resets
		/// it.
		/// </summary>
		private bool disableActions = false;
		public StateLayout widgetStateLayout;

		public DraggableIconsScrollView scrollView;
		public GameObject prefabProductInfo;

		[NonSerialized]
		private FieldProductInfo productInfoWidget = null;
		private bool isPanelInFront = false;
		private int previousDepth;
		private bool isInfoWidgetShown = false;

		public override BuildingUIType getType()
		{
			return BuildingUIType.FieldStartGrowing;
		}

		public override void setDepth(int depth)
		{
			scrollView.setDepth(depth);
		}
		
		private void setPanelIsInFront(bool newInFront)
		{
			// The guard stops repeated raises from stacking. For example, depth 10 raises the
			// panel to 15 and the scroll view to 16, and lowering puts them back at 10 and 11.
			if(isPanelInFront != newInFront)
			{
				if(newInFront)
				{
					isPanelInFront = true;
					previousDepth = parentPanel.depth;
					int newDepth = previousDepth + 5;
					parentPanel.depth = newDepth;
					setDepth(newDepth + 1);
				}
				else
				{
					isPanelInFront = false;
					parentPanel.depth = previousDepth;
					setDepth(previousDepth + 1);
				}
			}
		}

		public override void show()
		{
			defaultShowAnimation(hookOnWidgetVisible);
			showAvailableProducts();
		}

		public override void hide()
		{
			if(hookOnWidgetHide != null)
			{
				hookOnWidgetHide();
			}
			defaultHideAnimation(true);
			// Only a full hide turns off click interception; softHide leaves it on.
			parentPanel.setClickInterseptionEnabled(false);
		}

		public override void softHide()
		{
			if(hookOnWidgetHide != null)
			{
				hookOnWidgetHide();
			}
			defaultHideAnimation(false);
		}
		
		private FieldProductInfo getProductInfoWidget(FieldStartGrowDraggableIcon parent)
		{
			// Created as a child on first use and reused afterwards; every call points it at the
			// icon's parent and reloads it with the icon's activeItem.
			if(productInfoWidget == null)
			{
				GameObject productInfo = NGUITools.AddChild(gameObject, prefabProductInfo);
				productInfoWidget = productInfo.GetComponent<FieldProductInfo>();
			}
			
			productInfoWidget.followNode = parent.transform.parent;
			productInfoWidget.setProduct(parent.activeItem);

			return productInfoWidget;
		}

		public void hideInfoWidget()
		{
			// isInfoWidgetShown makes show and hide idempotent, so the depth is restored only once
			// for each show.
			if(isInfoWidgetShown)
			{
				if(productInfoWidget != null)
				{
					productInfoWidget.gameObject.SetActive(false);
				}
				setPanelIsInFront(false);
				isInfoWidgetShown = false;
			}
		}

		public void showInfoWidget(FieldStartGrowDraggableIcon parent)
		{
			if(!isInfoWidgetShown)
			{
				isInfoWidgetShown = true;
				FieldProductInfo productInfo = getProductInfoWidget(parent);
				productInfo.gameObject.SetActive(true);
				
				setPanelIsInFront(true);
			}
		}

		private void showAvailableProducts()
		{
			List<BarnProductUnlockState> products = FieldsManager.Instance.getAvaliableToGrowProducts();
			List<DraggableIconsScrollView.Item> itemsToScroll = new List<DraggableIconsScrollView.Item>();

			foreach(BarnProductUnlockState product in products)
			{
				if(!hideLockedItems || product.state != BarnProductUnlockState.State.Locked)
				{
					itemsToScroll.Add(new DraggableIconsScrollView.Item()
					{
						argument = product,
						icon = BarnProduct.getIcon(product.product.id),
						isLocked = product.state == BarnProductUnlockState.State.Locked
					});
				}
			}

			// For example, 8 items select Items6Scroll, 0 items fall back to Items1, and 4 items
			// select Items4.
			if(itemsToScroll.Count > MAX_ITEMS)
			{
				widgetStateLayout.setState(Mode.Items6Scroll);
			}
			else if(itemsToScroll.Count < 1)
			{
				widgetStateLayout.setState(Mode.Items1);
			}
			else
			{
				widgetStateLayout.setState((Mode) itemsToScroll.Count);
			}

			scrollView.setTouchInterseptPanel(parentPanel);
			scrollView.initItems(itemsToScroll);
		}

		public void showNotEnoughCrystals()
		{
			if(disableActions)
			{
				return;
			}
			disableActions = true;
			// Clears the active building, then keeps clicks locked until the route calls back,
			// whether or not it succeeded.
			worldRenderer.setActiveBuilding(null, BuildingUIType.None);
			parentPanel.lockClickInterseptor();
			NotEnoughCrystalsToGrowRoute.showRoute((bool success) =>
			{
				parentPanel.unlockClickInterseptor();
			});
		}

		public override void refresh()
		{
		}
	}
}
