/*
 * Abstract base for widgets shown for a selected building. Subclasses override show, hide and
 * refresh and can use the default animations, which tween node between a resting spot at the
 * bottom centre and a hidden spot below it through parentPanel's tween manager. parentPanel and
 * widget must be set before either animation runs.
 */
using Sources.World.Map.Buildings.UI;
using Sources.World.Map.Entities;
using Sources.World.Map.Viewer;
using System;
using UnityEngine;

namespace Sources.World.Map.Buildings.UI
{

	public abstract class BuildingUI : MonoBehaviour
	{
		protected const float BOTTOM_SCREEN_PADDING = 30f;

		[NonSerialized]
		public BuildingUIPanel parentPanel;

		[NonSerialized]
		public WorldRenderer worldRenderer;

		public UTweenable node;
		public UIWidget widget;

		protected BuildingUI()
		{
		}

		public abstract BuildingUIType getType();

		public virtual void show()
		{
		}

		public virtual void hide()
		{
		}

		public virtual void softHide()
		{
			hide();
		}

		public virtual void setDepth(int depth)
		{

		}

		public virtual void refresh()
		{

		}

		protected void defaultShowAnimation(CallbackVoid callback = null)
		{
			Vector2 targetPosition = getTargetPosition();
			Vector2 hiddenPosition = getHiddenPosition(targetPosition);
			widget.transform.localPosition = hiddenPosition;
			parentPanel.tween.runAction(node, UTweenAction.MoveTo(0.3f, targetPosition).then(
				UTweenAction.CallFunc(delegate ()
				{
					if (callback != null)
					{
						callback();
					}
				})), 0);
		}

		protected void defaultHideAnimation(bool destroyOnEnd)
		{
			parentPanel.tween.stopAllActionsByField(node, UTweenAction.Field.Position);
			Vector2 targetPosition = getTargetPosition();
			Vector2 hiddenPosition = getHiddenPosition(targetPosition);
			UTweenAction action = UTweenAction.MoveTo(0.3f, hiddenPosition);
			if (destroyOnEnd)
			{
				parentPanel.tween.runAction(node, action.then(UTweenAction.RemoveFromParent()), 0);
			}
			else
			{
				parentPanel.tween.runAction(node, action, 0);
			}
		}

		private Vector2 getTargetPosition()
		{
			Vector2 screenSize = parentPanel.getScreenSize();
			// Example: screen height 1000 and widget height 200 give y = -500 + 100 + 30 = -370,
			// so the widget's bottom edge sits 30 units above the screen bottom.
			return new Vector2(0, -screenSize.y * 0.5f + widget.height * 0.5f + BOTTOM_SCREEN_PADDING);
		}

		private Vector2 getHiddenPosition(Vector2 targetPosition)
		{
			// Shifts down by 1.5 widget heights: -370 becomes -670 for a 200-high widget, which
			// puts its top edge at -570, below the screen bottom.
			targetPosition.y -= widget.height * 1.5f;
			return targetPosition;
		}
	}
}
