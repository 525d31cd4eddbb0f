/*
 * Shows the number of pending requests for the current player on a badge. It reads the count once
 * at Start and again every time the API signals a player update while the object is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Sources.Platform.Social.UI
{
	public class CounterRequests : MonoBehaviour
	{
		public Transform counterParent;

		public UILabel counterLabel;

		private void Start()
		{
			this.onRequestsUpdated(Api.Instance.currentPlayer);
		}

		private void OnEnable()
		{
			// Subscribing here and unsubscribing in OnDisable keeps updates away from a disabled
			// badge.
			Api.Instance.signalPlayerUpdated.AddListener(new UnityAction<Player>(this.onRequestsUpdated));
		}

		private void OnDisable()
		{
			Api.Instance.signalPlayerUpdated.RemoveListener(new UnityAction<Player>(this.onRequestsUpdated));
		}

		private void onRequestsUpdated(Player player)
		{
			int count = player.requests.Count;
			this.setCount(count);
		}

		private void setCount(int count)
		{
			// Zero or fewer requests hide the badge; 3 requests show it with the text "3".
			if (count <= 0)
			{
				this.counterParent.gameObject.SetActive(false);
			}
			else
			{
				this.counterParent.gameObject.SetActive(true);
				this.counterLabel.text = count.ToString();
			}
		}
	}
}
