/*
 * Fills one row that sums up incoming requests of one kind, such as lives received or help asked
 * for. It builds a translated sentence from the senders' names, shows one photo per sender up to
 * the number of photo slots, and forwards the row's button click through signalOnActionClick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sources.Platform.Social.UI
{
	public class IncomingMessageRow : MonoBehaviour
	{
		public enum MessageType
		{
			Send,
			Accept
		}

		public List<WebSprite> photos;

		public CandyButton actionButton;

		public CandyLabel label;

		public SignalVoid signalOnActionClick = new SignalVoid();

		private void Start()
		{
			// Clicks on the button are passed on through this row's own signal, so listeners
			// subscribe to signalOnActionClick.
			actionButton.signalOnClick.AddListener(this.signalOnActionClick);
		}

		public void updateList(IncomingMessageRow.MessageType type, List<SocialRequests.ObjectRequest> list)
		{
			// A null or empty list hides the whole row.
			if (list == null || list.Count == 0)
			{
				base.gameObject.SetActive(false);
				return;
			}
			base.gameObject.SetActive(true);
			bool severalSenders = false;
			string senderNames = string.Empty + list[0].friend.firstName;
			// More than one sender gives a phrase built from the first name and the rest, so 4
			// requests give the first name "and 3 others".
			if (list.Count > 1)
			{
				severalSenders = true;
				senderNames = Translation._("{name} and {others_count} others", new Dictionary<string, string>
				{
					{
						"name",
						senderNames
					},
					{
						"others_count",
						(list.Count - 1).ToString()
					}
				});
			}
			string messageText = null;
			// The text is supplied under both "name" and "names", so a translation that uses
			// either placeholder is filled.
			Dictionary<string, string> args = new Dictionary<string, string>
			{
				{
					"name",
					senderNames
				},
				{
					"names",
					senderNames
				}
			};
			if (type == IncomingMessageRow.MessageType.Accept)
			{
				if (severalSenders)
				{
					messageText = Translation._("{name} gave you a life!", args);
				}
				else
				{
					messageText = Translation._("{name} gave you a life!", args);
				}
			}
			else if (severalSenders)
			{
				messageText = Translation._("{name} asked for help. Send life?", args);
			}
			else
			{
				messageText = Translation._("{name} asked for help. Send life?", args);
			}
			this.label.text = messageText;
			// Photos fill min(requests, slots): with 2 requests and 3 slots, slots 0 and 1 show
			// photos and slot 2 is hidden by the loop below.
			int shownPhotosCount = Math.Min(list.Count, this.photos.Count);
			for (int i = 0; i < shownPhotosCount; i++)
			{
				WebSprite webSprite = this.photos[i];
				if (webSprite != null)
				{
					webSprite.gameObject.SetActive(true);
					webSprite.spriteUrl = list[i].friend.photo;
				}
			}
			for (int j = shownPhotosCount; j < this.photos.Count; j++)
			{
				WebSprite unusedWebSprite = this.photos[j];
				if (unusedWebSprite != null)
				{
					unusedWebSprite.gameObject.SetActive(false);
				}
			}
		}
	}
}
