/*
 * Scroll-view icon for a product that is lifted out of the list while dragged. On drag start it is
 * reparented to the panel; on drop it returns to its original parent and tweens home, or destroys
 * itself if it has no parent to return to. A drag is confirmed once it has moved more than 30
 * units up, which hides the info widgets and calls onConfirmedDragStarted; the matching finished
 * call fires at drop. Locked items cannot be dragged.
 */
using System;
using UnityEngine;

namespace Sources.World.Map.Buildings.UI.DraggableScrollView
{
	public abstract class ProductDraggableIcon : BaseScrollViewDraggableIcon
	{
		public const float HIDE_INFO_WIDGET_AFTER_MOVING_BY_Y = 30f;

		[HeaderAttribute("FieldDraggableIcon")]
		public UIDragScrollView dragScrollView;

		[NonSerialized]
		public DraggableIconsScrollView parentScroll;

		public static readonly Color32 LockedProductColor = new Color32(171, 171, 171, 50);
		[NonSerialized]
		private bool isLocked;
		[NonSerialized]
		public Sources.Builder.Barn.BarnProductUnlockState activeItem;
		[NonSerialized]
		private Transform originalParent;
		private Camera myCamera;

		private bool configrmedDragActive = false;

		protected ProductDraggableIcon()
		{
		}

		public override void showItem(DraggableIconsScrollView.Item item)
		{
			if (item.icon != null)
			{
				iconPlace.sprite2D = item.icon;
			}
			// OnDragDropEnd returns the icon to this parent; without one the icon is destroyed at
			// drop.
			originalParent = transform.parent;
			// as yields null when argument holds anything else, including the null argument the
			// gather widget passes.
			activeItem = (item.argument as Sources.Builder.Barn.BarnProductUnlockState);
			isLocked = item.isLocked;
			if (isLocked)
			{
				iconPlace.color = LockedProductColor;
			}
		}

		public override void initScrollView(DraggableIconsScrollView scroll)
		{
			parentScroll = scroll;
			dragScrollView.scrollView = parentScroll.scrollView;
			if (tween == null)
			{
				// A tween set in the inspector takes precedence over the panel's shared manager.
				// screenHeight feeds deltaToLocal's pixel-to-unit conversion.
				tween = scroll.parentPanel.getTween();
			}
			screenHeight = scroll.parentPanel.getScreenSize().y;
		}

		protected override bool canDragItem()
		{
			return !isLocked;
		}

		protected Camera getMyCamera()
		{
			if (myCamera == null)
			{
				myCamera = NGUITools.FindCameraForLayer(mTrans.gameObject.layer);
			}
			return myCamera;
		}

		protected Vector2 getRelativeScreenPoint()
		{
			Camera myCamera = getMyCamera();
			if (myCamera != null)
			{
				Vector3 position = mTrans.position;
				Vector3 vector = myCamera.WorldToScreenPoint(position);
				vector.z = 0f;
				// On-screen points map to about -0.5..0.5 around the centre: x 1500 on a 2000-wide
				// screen gives 0.25.
				Vector2 result = new Vector2(vector.x / SafeAreaScreen.width, vector.y / SafeAreaScreen.height);
				result -= Vector2.one * 0.5f;
				return result;
			}
			return Vector2.zero;
		}

		protected virtual void cancelDragAndDestroy()
		{
			UnityEngine.Object.Destroy(gameObject);
		}

		protected abstract void hideInfoWidgets();

		protected abstract void showInfoWidget();

		protected override bool canStartDragItem(Vector2 localDelta)
		{
			// The drag starts only after an upward pull of more than 15 units, so sideways or
			// downward motion does not lift the icon.
			return localDelta.y > 15f;
		}

		protected abstract void onConfirmedDragStarted();

		protected abstract void onConfirmedDragFinished();

		protected override void OnDragDropStart()
		{
			configrmedDragActive = false;

			if (parentScroll != null && parentScroll.parentPanel != null)
			{
				parentScroll.parentPanel.setClickInterseptionEnabled(true);
				transform.parent = parentScroll.parentPanel.getTransform();
				NGUITools.MarkParentAsChanged(gameObject);
			}

			base.OnDragDropStart();
		}

		protected override void OnDragDropMove(Vector2 delta)
		{
			base.OnDragDropMove(delta);
			Vector3 localPosition = mTrans.localPosition;
			// Measured from the position saved at drag start: start y -370 and current y -335
			// differ by 35, which is over 30, and the flag makes this fire once.
			if (!configrmedDragActive && localPosition.y - dragStartPosition.y > HIDE_INFO_WIDGET_AFTER_MOVING_BY_Y)
			{
				hideInfoWidgets();
				onConfirmedDragStarted();
				configrmedDragActive = true;
			}
		}

		protected override void OnDragDropEnd()
		{
			hideInfoWidgets();
			if (originalParent != null)
			{
				transform.parent = originalParent;

				if (configrmedDragActive)
				{
					onConfirmedDragFinished();
				}

				base.OnDragDropEnd();
			}
			else
			{
				if (configrmedDragActive)
				{
					onConfirmedDragFinished();
				}
				cancelDragAndDestroy();
			}
		}

		protected override void OnPress(bool isPressed)
		{
			base.OnPress(isPressed);
			if (isPressed)
			{
				showInfoWidget();
			}
			else
			{
				hideInfoWidgets();
			}
		}
	}
}
