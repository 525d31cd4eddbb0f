/*
 * Drag-and-drop icon built on NGUI's UIDragDropItem that begins dragging only when subclass rules
 * allow it. While the icon is pressed, Update converts the accumulated touch delta to local units
 * and starts dragging once canStartDragItem agrees; during the drag the icon follows the finger
 * and onDragEveryFrame runs each frame. On drop it tweens back to its local origin. Pressing
 * scales the inner icon up and releasing scales it back, and isTouchActive pairs each onTouchBegan
 * with one onTouchFinished.
 */
using System;
using UnityEngine;

namespace Sources.World.Map.Buildings.UI.DraggableScrollView
{
	public abstract class BaseDraggableIcon : UIDragDropItem
	{
		public UTweenable node;

		public UI2DSprite iconPlace;

		[NonSerialized]
		protected float screenHeight = 1f;

		[NonSerialized]
		private UTweenable iconNode;

		private bool isTouchActive = false;

		protected Vector3 dragStartPosition;

		private const float SCALE_UNDER_FINGER = 1.3f;

		public UTweenManager tween;

		protected BaseDraggableIcon()
		{

		}

		protected override void Start()
		{
			base.Start();
			iconNode = NGUITools.AddMissingComponent<UTweenable>(iconPlace.gameObject);
		}

		protected abstract bool canDragItem();

		protected abstract bool canStartDragItem(Vector2 localDelta);

		protected abstract void onDragEveryFrame();

		protected abstract void onDragDetected();

		protected abstract void onDragBegan();

		protected abstract void onTouchFinished();

		protected abstract void onTouchBegan();

		/// <summary>
		/// Left empty so the base class does not start the drag here; the decision is made in
		/// Update.
		/// </summary>
		protected override void OnDragStart()
		{
		}

		protected Vector2 deltaToLocal(Vector2 delta)
		{
			if (mRoot == null)
			{
				// Converts screen pixels to UI units: a 100-pixel drag on a 2000-pixel-high screen
				// with screenHeight 1000 moves 50 units, and the UIRoot pixel size adjustment is
				// divided out when a root exists.
				return delta * screenHeight / (float)SafeAreaScreen.height;
			}
			else
			{
				return delta * screenHeight / (float)SafeAreaScreen.height / mRoot.pixelSizeAdjustment;
			}
		}

		protected override void Update()
		{
			if (mPressed && !mDragging && canDragItem())
			{
				Vector2 vector = mTouch.totalDelta;
				vector = deltaToLocal(vector);
				if (canStartDragItem(vector))
				{
					StartDragging();
					onDragDetected();
				}
			}
			if (mPressed && mDragging)
			{
				onDragEveryFrame();
			}
		}

		protected override void OnDragDropStart()
		{
			onDragBegan();
			tween.stopAllActions(node);
			dragStartPosition = mTrans.localPosition;
			base.OnDragDropStart();
		}

		protected override void OnDragDropMove(Vector2 delta)
		{
			Vector3 localPosition = mTrans.localPosition;
			localPosition += (Vector3)deltaToLocal(delta);
			mTrans.localPosition = localPosition;
		}

		protected override void OnDragDropEnd()
		{
			tween.stopAllActions(node);
			scaleIcon(1f);
			base.OnDragDropEnd();
			tween.runAction(node, UTweenAction.MoveTo(0.3f, Vector2.zero).then(
				UTweenAction.CallFunc(delegate()
				{
					NGUITools.MarkParentAsChanged(gameObject);
				})), 0);
			// isTouchActive makes onTouchFinished run once per touch, whether the drop or the
			// release is handled first.
			if (isTouchActive)
			{
				onTouchFinished();
				isTouchActive = false;
			}
		}

		protected override void OnPress(bool isPressed)
		{
			base.OnPress(isPressed);
			if (canDragItem())
			{
				if (isPressed)
				{
					scaleIcon(SCALE_UNDER_FINGER);
					isTouchActive = true;
					onTouchBegan();
				}
				else
				{
					scaleIcon(1f);
					if (isTouchActive)
					{
						onTouchFinished();
						isTouchActive = false;
					}
				}
			}
		}

		private void scaleIcon(float scale)
		{
			tween.stopAllActions(iconNode);
			tween.runAction(iconNode, UTweenAction.ScaleTo(0.2f, Vector2.one * scale), 0);
		}
	}
}
