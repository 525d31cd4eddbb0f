/*
 * Draggable icon that a scroll view can fill with an item and bind to itself.
 */
using UnityEngine;

namespace Sources.World.Map.Buildings.UI.DraggableScrollView
{
	public abstract class BaseScrollViewDraggableIcon : BaseDraggableIcon
	{

		protected BaseScrollViewDraggableIcon()
		{
		}

		public abstract void showItem(DraggableIconsScrollView.Item item);

		public abstract void initScrollView(DraggableIconsScrollView scroll);
	}
}
