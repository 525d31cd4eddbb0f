/*
 * Horizontal strip of draggable icons with optional left and right paging buttons. initItems
 * destroys icons from any earlier call, spawns one prefab per item under the grid, has each icon
 * show its item and bind to this view, then repositions; scrolling is on only when the items fill
 * at least one screen. Paging estimates the leftmost visible index from the view's position and
 * jumps a screen of items, wrapping at either end. setTouchInterseptPanel must be called first,
 * because binding icons and dragging the strip both use parentPanel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sources.World.Map.Buildings.UI.DraggableScrollView
{
    public class DraggableIconsScrollView : MonoBehaviour {

		public UIScrollView scrollView;

		public UIGrid grid;

		public GameObject prefabSingleDraggableIcon;

		public int singleScreenItems = 6;

		public GGButton buttonScrollLeft;

		public GGButton buttonScrollRight;
        private List<Item> activeItems;
        private bool canScroll;
        public IPanelClickInterceptor parentPanel = null;

		public DraggableIconsScrollView()
		{
		}

        public void Start()
        {
            if (buttonScrollLeft != null)
            {
                buttonScrollLeft.signalOnClick.AddListener(scollLeft);
            }
            if (buttonScrollRight != null)
            {
                buttonScrollRight.signalOnClick.AddListener(scrollRight);
            }
			scrollView.onDragStarted = onScrollStarted;
			scrollView.onDragFinished = onScrollFinished;
        }

		private void onScrollStarted()
		{
			parentPanel.setClickInterseptionEnabled(true);
		}

		private void onScrollFinished()
		{
			parentPanel.setClickInterseptionEnabled(false);
		}

        public void setDepth(int depth)
        {
            scrollView.panel.depth = depth;
        }

		public void setTouchInterseptPanel(IPanelClickInterceptor newParentPanel)
		{
			parentPanel = newParentPanel;
		}

        public Item getItem(int index)
        {
            if (activeItems == null || index < 0 || index >= activeItems.Count)
            {
                return null;
            }
            return activeItems[index];
        }

		public void initItems(List<Item> items)
		{
			// With singleScreenItems 6, six or more items pin the content to the left and enable
			// scrolling; five or fewer are centred with the scroll view disabled.
			if (items.Count >= singleScreenItems)
			{
				scrollView.contentPivot = UIWidget.Pivot.Left;
				canScroll = true;
				scrollView.enabled = true;
			}
			else
			{
				scrollView.contentPivot = UIWidget.Pivot.Center;
				canScroll = false;
				scrollView.enabled = false;
			}
			scrollView.ResetPosition();

			if (activeItems != null)
			{
				// Destroy is deferred to the end of the frame, so the old icons are also
				// deactivated at once.
				foreach (Transform transform in this.grid.transform)
				{
					transform.gameObject.SetActive(false);
					UnityEngine.Object.Destroy(transform.gameObject);
				}
			}

			activeItems = items;

			foreach (Item item in activeItems)
			{
				GameObject gameObject = NGUITools.AddChild(grid.gameObject, prefabSingleDraggableIcon);
				BaseScrollViewDraggableIcon baseScrollViewDraggableIcon = gameObject.GetComponentInChildren<BaseScrollViewDraggableIcon>();
				baseScrollViewDraggableIcon.showItem(item);
				baseScrollViewDraggableIcon.initScrollView(this);
			}
			
			grid.Reposition();
			scrollView.ResetPosition();
		}

		private int getVisibleLeftMostItemIndex()
		{
			if (!canScroll)
			{
				return 0;
			}
			Bounds bounds = scrollView.bounds;
			float width = bounds.size.x;

			Vector3 localPosition = scrollView.transform.localPosition;
			float itemsWidth = width / (float)activeItems.Count;
			// Item width is the content width split evenly. Example: 10 items over width 1000 at
			// localPosition.x -200 give t = 200 + 500 - 300 = 400, so index 4.
			float t = -localPosition.x + width * 0.5f - itemsWidth * (float)singleScreenItems * 0.5f;
			int leftMostIndex = Mathf.RoundToInt(t / itemsWidth);
			return leftMostIndex;
		}

		private void performScroll(int currentIndex, int scrollToIndex)
		{
			int indexDelta = scrollToIndex - currentIndex;
			Bounds bounds = scrollView.bounds;
			float width = bounds.size.x;
			float itemWidth = width / (float)activeItems.Count;
			// Moves the content opposite to the index change: going 4 items forward at 100 units
			// each moves x by -400. Any running spring is stopped first.
			float x = (float)(-(float)indexDelta) * itemWidth;
			scrollView.DisableSpring();
			scrollView.MoveRelative(new Vector3(x, 0f, 0f));
		}

		private void scollLeft()
		{
			if (!canScroll)
			{
				return;
			}
			int visibleLeftMostItemIndex = getVisibleLeftMostItemIndex();
			int targetIndex = visibleLeftMostItemIndex;
			// From index 0, scrolling left wraps to the last full screen (10 items, 6 per screen
			// gives 4); otherwise it goes back one screen, clamped at 0.
			if (visibleLeftMostItemIndex == 0)
			{
				targetIndex = activeItems.Count - singleScreenItems;
			}
			else
			{
				targetIndex = visibleLeftMostItemIndex - singleScreenItems;
				if (targetIndex < 0)
				{
					targetIndex = 0;
				}
			}
			performScroll(visibleLeftMostItemIndex, targetIndex);
		}

		private void scrollRight()
		{
			if (!canScroll)
			{
				return;
			}
			int visibleLeftMostItemIndex = getVisibleLeftMostItemIndex();
			int targetIndex = visibleLeftMostItemIndex;
			int maxLeftMostIndex = activeItems.Count - singleScreenItems;
			// From the last full screen, scrolling right wraps to 0; otherwise it goes forward one
			// screen, clamped so the final screen stays full.
			if (visibleLeftMostItemIndex == maxLeftMostIndex)
			{
				targetIndex = 0;
			}
			else
			{
				targetIndex = visibleLeftMostItemIndex + singleScreenItems;
				if (targetIndex > maxLeftMostIndex)
				{
					targetIndex = maxLeftMostIndex;
				}
			}
			performScroll(visibleLeftMostItemIndex, targetIndex);
		}

		public static Vector2 getScreenSize(GameObject gameObject)
		{
			UIRoot uiroot = NGUITools.FindInParents<UIRoot>(gameObject);
			// Needs a UIRoot above gameObject. Scales the safe area to the root's active height,
			// keeping the aspect ratio: 2000x1000 with activeHeight 720 gives 1440x720.
			float scale = (float)uiroot.activeHeight / (float)SafeAreaScreen.height;
			float y = Mathf.Ceil((float)SafeAreaScreen.height * scale);
			float x = Mathf.Ceil((float)SafeAreaScreen.width * scale);
			return new Vector2(x, y);
		}

		public class Item
		{
			public Sprite icon;

			public object argument;

			public bool isLocked = false;
		}
	}
}
