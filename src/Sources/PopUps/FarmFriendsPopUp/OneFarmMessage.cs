/*
 * One row in the messages grid for an incoming request. createRow loads the sender's avatar and
 * wires the close button to the cancel signal. It wires all four action buttons to the accept
 * signal. getDesign then maps the request type to a design. That design picks the icon, a
 * translated title, a description with the sender's name inserted, and the layout state. The
 * owning popup listens to both signals and accepts or cancels the request.
 */
using System.Collections.Generic;
using Sources.DeveloperTools.StateLayout;
using UnityEngine;
using Sources.Economics.Avatars.UI;

namespace Sources.PopUps.FarmFriendsPopUp {
	public class OneFarmMessage : MonoBehaviour {
		public class Params {
			public Platform.Social.Requests.RequestInfo request;
		}

		/// <summary>
		/// Reads the stored params, so it is only valid after createRow.
		/// </summary>
		public Platform.Social.Requests.RequestInfo request { get { return myParms.request; } }

		[StateLayoutEnum]
		public enum FarmMessageType { NewLife, NewGift, BeFriends, SendLife }
		//Config
		public StateLayout farmMessageTypeLayout;
		public UIWidget farmFriendPhotoPlace;
		/// <summary>
		/// Indexed by design: 0 NewLife, 1 SendLife, 2 BeFriends, 3 NewGift, so the list needs four
		/// entries.
		/// </summary>
		public List<Sprite> mesagesPossibleIcons = new List<Sprite>();


		public CandyButton acceptLifeButton;
		public CandyButton acceptGiftButton;
		public CandyButton beFriendsButton;
        public CandyButton sendLifeButton;
		public GGButton closeButton;

		public CandyLabel titleLabel;
		public CandyLabel descriptionLabel;
		public UI2DSprite messageSprite;
		public ChildPrefab prefabFriendPhoto;
		private Params myParms;

		public readonly Signal<OneFarmMessage> signalAcceptClick = new Signal<OneFarmMessage>();
		public readonly Signal<OneFarmMessage> signalCancelClick = new Signal<OneFarmMessage>();

		private FarmMessageType getDesign (Platform.Social.Requests.RequestInfo info) {

			// An incoming AskLives request gets the SendLife design, asking the player to give a
			// life. SendLives becomes NewLife, FriendRequest becomes BeFriends, and any other type
			// falls back to SendLife.
			if (info.type == Platform.Social.Requests.RequestType.AskLives) {
				return FarmMessageType.SendLife;
			} else if (info.type==Platform.Social.Requests.RequestType.SendLives) {
				return FarmMessageType.NewLife;
			} else if (info.type == Platform.Social.Requests.RequestType.FriendRequest) {
				return FarmMessageType.BeFriends;
			} else return FarmMessageType.SendLife;
		}

		public void createRow(OneFarmMessage.Params newParams) {
			myParms = newParams;
			PlayerAvatarViewer playerPhoto = prefabFriendPhoto.create<PlayerAvatarViewer>();
			playerPhoto.changeAvater(myParms.request);

			var senderName = myParms.request.senderName;
			closeButton.signalOnClick.AddListener(onCancelClick);
			// Whichever action button the layout shows, its click raises the same accept signal;
			// the popup then accepts the request as a whole.
			beFriendsButton.signalOnClick.AddListener(onAcceptClick);
			acceptGiftButton.signalOnClick.AddListener(onAcceptClick);
			acceptLifeButton.signalOnClick.AddListener(onAcceptClick);
			sendLifeButton.signalOnClick.AddListener(onAcceptClick);

			var design = getDesign(myParms.request);
			if (design==FarmMessageType.NewLife) {
				messageSprite.sprite2D = mesagesPossibleIcons[0];
				titleLabel.text = Translation._("Extra life!");
				// The {name} placeholder in the translated text is replaced with the sender's name
				// from the dictionary.
				descriptionLabel.text = Translation._("{name} sent you one new life!", new Dictionary<string, string>() { { "name", senderName } });
				farmMessageTypeLayout.setState(FarmMessageType.NewLife);
			} else
		    if (design == FarmMessageType.SendLife) {

				messageSprite.sprite2D = mesagesPossibleIcons[1];
				titleLabel.text = Translation._("Life request!");
				descriptionLabel.text = Translation._("{name} asked for a life. Send it?", new Dictionary<string, string>() { { "name", senderName } });
				farmMessageTypeLayout.setState(FarmMessageType.SendLife);
			} else if (design == FarmMessageType.BeFriends) {

				messageSprite.sprite2D = mesagesPossibleIcons[2];
				titleLabel.text = Translation._("Friend request!");
				descriptionLabel.text = Translation._("Would you like to be friends with {name}?", new Dictionary<string, string>() { { "name", senderName } });
				farmMessageTypeLayout.setState(FarmMessageType.BeFriends);
			} else {

				messageSprite.sprite2D = mesagesPossibleIcons[3];
				titleLabel.text = Translation._("New gift!");
				descriptionLabel.text = Translation._("{name} sent you one new gift!", new Dictionary<string, string>() { { "name", senderName } });
				farmMessageTypeLayout.setState(FarmMessageType.NewGift);
			}


		}
		public void onCancelClick() {
			signalCancelClick.Invoke(this);
		}
		public void onAcceptClick() {
			signalAcceptClick.Invoke(this);
		}
	}
}
