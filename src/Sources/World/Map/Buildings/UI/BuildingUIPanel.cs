/*
 * Host panel for building widgets: it exposes the shared tween manager, a cached screen size and
 * the UIPanel depth, and switches clicksInterseptor on and off for drags and popups.
 */
using Sources.World.Map.Buildings.UI.DraggableScrollView;
using UnityEngine;

namespace Sources.World.Map.Buildings.UI
{
	public class BuildingUIPanel : MonoBehaviour, IPanelClickInterceptor
	{
		public UIWidget clicksInterseptor;

		public UTweenManager tween;

		private Vector2 screenHeight = Vector2.zero;

		private bool screenHeightCalculated = false;
		private UIPanel cachedPanel;
		private int clickInterseptorLock = 0;

		public BuildingUIPanel()
		{

		}

		private void Start()
		{
			clicksInterseptor.gameObject.SetActive(false);
		}

		public Vector2 getScreenSize()
		{
			// Computed once on first request and reused afterwards.
			if (!screenHeightCalculated)
			{
				screenHeight = DraggableIconsScrollView.getScreenSize(base.gameObject);
				screenHeightCalculated = true;
			}
			return screenHeight;
		}

		public UIPanel panel
		{
			get { 
				if (cachedPanel == null)
				{
					cachedPanel = GetComponent<UIPanel>();
				}
				return cachedPanel;
			}
		}

		public Transform getTransform()
		{
			return transform;
		}

		public void setClickInterseptionEnabled(bool isEnabled)
		{
			// While any lock is held the interceptor stays on, so ordinary disable requests from
			// scrolling or dragging cannot turn it off until every lockClickInterseptor has had
			// its matching unlock.
			if (clickInterseptorLock > 0)
			{
				isEnabled = true;
			}
			clicksInterseptor.gameObject.SetActive(isEnabled);
		}

		public int depth
		{
			get { return panel.depth; }
			set { panel.depth = value; }
		}

		public UTweenManager getTween()
		{
			return tween;
		}

		public void lockClickInterseptor()
		{
			clickInterseptorLock++;
			setClickInterseptionEnabled(true);
		}

		public void unlockClickInterseptor()
		{
			clickInterseptorLock--;
			setClickInterseptionEnabled(false);
		}
	}
}
