/*
 * One row in the friends grid. createRow stores the params and fills in the row. A normal friend
 * gets an avatar and name; a random row gets a translated placeholder name. It then wires all
 * buttons, and setCanSend picks which action state is shown. Every button raises a signal carrying
 * this row, and the owning popup performs the actual request.
 */
using Sources.DeveloperTools.StateLayout;
using UnityEngine;
using Sources.Economics.Avatars.UI;

namespace Sources.PopUps.FarmFriendsPopUp {
	public class OneFarmFriend : MonoBehaviour {
		public class Params {
			public PlayerShort friend;
			public bool canSend;
			public FarmFriendType friendType = FarmFriendType.Normal;
			public ClickFarmFriendMode clickMode = ClickFarmFriendMode.SendGift;
		}

		[StateLayoutEnum]
		public enum FarmFriendType { Random, Normal }
		[StateLayoutEnum]
		public enum ClickFarmFriendMode { AskLife, SendLife, SendGift, VisitRandomPersone }
		//Config
		public StateLayout farmfriendTypeLayout;
		public StateLayout clickFarmFriendLayout;

		public GGButton buttonVisitFriend;
		public GGButton buttonAskLife;
		public GGButton buttonSendLife;
		public GGButton buttonSendGift;

		public CandyButton buttonVisitRandomPersone;
		public CandyLabel farmFriendName;
		public ChildPrefab prefabFriendPhoto;

		private Params myParms;
		private bool canSend = false;

		public Signal<OneFarmFriend> signalOnVisit = new Signal<OneFarmFriend>();
		public Signal<OneFarmFriend> signalOnAskLives = new Signal<OneFarmFriend>();
		public Signal<OneFarmFriend> signalOnSendLives = new Signal<OneFarmFriend>();
		public Signal<OneFarmFriend> signalOnSendGift = new Signal<OneFarmFriend>();

		/// <summary>
		/// Reads the stored params, so it is only valid after createRow.
		/// </summary>
		public PlayerShort friend { get { return myParms.friend; } }

		public void createRow(OneFarmFriend.Params newParams) {
			myParms = newParams;
			if (myParms.friendType == FarmFriendType.Normal) {
				// Only normal friends get an avatar; random rows rely on the layout state instead.
				PlayerAvatarViewer playerPhoto = prefabFriendPhoto.create<PlayerAvatarViewer>();
				playerPhoto.changeAvatar(myParms.friend);
				farmFriendName.text = myParms.friend.friendName;
				farmfriendTypeLayout.setState(FarmFriendType.Normal);
			} else {
				farmFriendName.text = Translation._("Random Persone");
				farmfriendTypeLayout.setState(FarmFriendType.Random);
			}

			buttonVisitFriend.signalOnClick.AddListener(onVisitFriendClick);
			buttonAskLife.signalOnClick.AddListener(onAskLifeClick);
			buttonSendLife.signalOnClick.AddListener(onSendLifeClick);
			buttonSendGift.signalOnClick.AddListener(onSendGiftClick);
			// The random-visit button raises the same visit signal as the normal visit button.
			buttonVisitRandomPersone.signalOnClick.AddListener(onVisitFriendClick);

			setCanSend(myParms.canSend);
		}

		public void setCanSend(bool newValue) {
			canSend = newValue;

			// Random rows, and rows that cannot send, both use the VisitRandomPersone state;
			// otherwise clickMode picks the state. Example: a Normal row with canSend true and
			// SendLife mode shows SendLife, and after setCanSend(false) it shows
			// VisitRandomPersone.
			if (!canSend || myParms.friendType == FarmFriendType.Random) {
				clickFarmFriendLayout.setState(ClickFarmFriendMode.VisitRandomPersone);
			} else if (myParms.clickMode == ClickFarmFriendMode.AskLife) { 
				clickFarmFriendLayout.setState(ClickFarmFriendMode.AskLife);
			} else if (myParms.clickMode == ClickFarmFriendMode.SendLife) {
				clickFarmFriendLayout.setState(ClickFarmFriendMode.SendLife);
			} else if (myParms.clickMode == ClickFarmFriendMode.SendGift) {
				clickFarmFriendLayout.setState(ClickFarmFriendMode.SendGift);
			}
		}

		public void onAskLifeClick() {
			signalOnAskLives.Invoke(this);
		}
		public void onSendLifeClick() {
			signalOnSendLives.Invoke(this);
		}
		public void onSendGiftClick() {
			signalOnSendGift.Invoke(this);
		}
		public void onVisitFriendClick() {
			signalOnVisit.Invoke(this);
		}
	}
}
