/*
 * A popup with two tabs: a friends list and incoming request messages. createPopUp opens the
 * prefab and calls init, which picks the row click mode from the requested type. Start then wires
 * the buttons and fills both grids when online with friends loaded. It opens on the friends tab
 * and may switch to messages. Friend and message rows are instantiated from prefabs, and their
 * signals route back to handlers that send, accept or cancel requests through RequestsManager. The
 * fields activeTab and visibleMessages are shared state that refreshCurrentTab reads to pick the
 * tab sprites, label colours and content layout state.
 */
using System.Collections.Generic;
using UnityEngine;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Avatars.UI;

namespace Sources.PopUps.FarmFriendsPopUp {
	public class FarmFriendsPopUp : PopUp {
		/// <summary>
		/// Static, so one hook serves every instance. When non-null it is called once the popup is
		/// fully visible, and its presence also stops Start from switching to the messages tab.
		/// </summary>
		public static CallbackVoid hookOnPopUpOpened = null;
		/// <summary>
		/// Called after each friend row action: ask, send life, send gift or visit.
		/// </summary>
		public static CallbackVoid hookOnOneFriendClicked = null;
		/// <summary>
		/// Called at the end of init, after clickButton is chosen and before the createPopUp
		/// caller's callback runs.
		/// </summary>
		public static PopUp.Callback<FarmFriendsPopUp> hookOnPopUpCreated = null;

		public class Params {
			public Platform.Social.Requests.RequestType defaultRequestType = Platform.Social.Requests.RequestType.SendLives;
		}
		[StateLayoutEnum]
		public enum OpenTab {
			FriendsTab, MessagesTab
		}
		[StateLayoutEnum]
		public enum TabContent {
			NoInternetConnection, NoMessages, SomeMessages, Friends
		}
		//config
		public StateLayout activeTabLayout;
		public StateLayout tabContentLayout;

		public UI2DSprite friendsTabSprite;
		public UI2DSprite messagesTabSprite;
		public List<Sprite> tabsSprites;

		public CandyLabel friendsLabel;
		public CandyLabel messagesLabel;

		public GGButton tabFriendsButton;
		public GGButton tabMessagesButton;
		public CandyButton inviteFriendsButton;
		public CandyButton acceptAllButton;
		public CandyButton refreshInternet;

		public UIPanel scrollViewMessagesPanel;
		public UIPanel scrollViewFriendsPanel;

		public UIGrid friendsGrid;
		public UIGrid messagesGrid;
		public UIScrollView scrollViewMessages;
		public GameObject prefabOneFriend;
		public GameObject prefabOneMessage;

		public Signal<PlayerShort> signalOnVisitFriend = new Signal<PlayerShort>();

		/// <summary>
		/// Passed to every friend row as its click mode; init overwrites this default.
		/// </summary>
		OneFarmFriend.ClickFarmFriendMode clickButton = OneFarmFriend.ClickFarmFriendMode.SendGift;

		/// <summary>
		/// Starts at the first enum value, FriendsTab, so openFriendsTab does nothing until the
		/// messages tab has been opened.
		/// </summary>
		private OpenTab activeTab;
		/// <summary>
		/// Count of message rows currently shown. updateMessagesList sets it, hideMessage
		/// decrements it, and drawMessageTab picks NoMessages when it is zero.
		/// </summary>
		private int visibleMessages;
		private Platform.Social.Requests.RequestType requestType;
		private FarmFriendsPopUp.Params myParams;

		// Use this for initialization
		void init(Params newParams) {
			myParams = newParams;
			requestType = myParams.defaultRequestType;
			// AskLives maps to AskLife and SendLives maps to SendLife. Any other request type
			// falls back to SendGift.
			if (requestType == Platform.Social.Requests.RequestType.AskLives) {
				clickButton = OneFarmFriend.ClickFarmFriendMode.AskLife;
			} else if (requestType == Platform.Social.Requests.RequestType.SendLives) {
				clickButton = OneFarmFriend.ClickFarmFriendMode.SendLife;
			} else {
				clickButton = OneFarmFriend.ClickFarmFriendMode.SendGift;
			}
			if (hookOnPopUpCreated != null)
				hookOnPopUpCreated(this);
		}
		
		// Use this for initialization
		void Start() {
			// Both scroll panels sit one depth above the popup so the lists draw over the popup's
			// own panel.
			scrollViewMessagesPanel.depth = myDepth + 1;
			scrollViewFriendsPanel.depth = myDepth + 1;
			// The layout is set directly because activeTab already equals FriendsTab, so
			// openFriendsTab would skip the refresh.
			activeTabLayout.setState(OpenTab.FriendsTab);
			tabFriendsButton.signalOnClick.AddListener(openFriendsTab);
			tabMessagesButton.signalOnClick.AddListener(openMessageTab);
			refreshInternet.signalOnClick.AddListener(onRefreshInternetClick);
			acceptAllButton.signalOnClick.AddListener(onAcceptAllMessagesClick);
			inviteFriendsButton.signalOnClick.AddListener(onInviteFriendsClick);
			fillTabsWithContent();
			// The check uses the player's raw request count, not visibleMessages. Example: three
			// pending requests and no opened hook open the messages tab on start.
			if (hookOnPopUpOpened == null && Api.Instance.currentPlayer.requests.Count > 0) {
				openMessageTab();
			}
		}

		protected override void onPopUpFullyVisible() {
			if (hookOnPopUpOpened != null)
				hookOnPopUpOpened();
		}

		private void fillTabsWithContent() {
			// When offline, the grids keep whatever rows they had, and refreshCurrentTab shows the
			// no-internet state.
			if (isInternetConencted()) {
				updateFriendsList();
				updateMessagesList();
			}
			refreshCurrentTab();
		}

		//Friends
		private void updateFriendsList() {
			clearGrid(friendsGrid);
			friendsGrid.Reposition();
			//FRIENDS
			PlayerShort randomFriend = Platform.Social.FriendsManager.Instance.getRandomFriend();
			if (randomFriend != null) {
				showFriend(randomFriend, OneFarmFriend.FarmFriendType.Random);
			}
			foreach (var friend in Platform.Social.FriendsManager.Instance.gameFriends) {
				showFriend(friend, OneFarmFriend.FarmFriendType.Normal);
			}
			friendsGrid.Reposition();
		}
		private void showFriend(PlayerShort friend, OneFarmFriend.FarmFriendType type) {
			GameObject oneFarmFriendGO = NGUITools.AddChild(friendsGrid.gameObject, prefabOneFriend);
			OneFarmFriend oneFarmFriend = oneFarmFriendGO.GetComponent<OneFarmFriend>();
			// Checked per friend against the popup's request type. A false result makes the row
			// start in the visit state with no action button.
			bool canSend = Platform.Social.RequestsManager.Instance.canSendRequest(requestType, friend.playerId);
			// If the prefab lacks the component, the child stays in the grid with no data or
			// listeners.
			if (oneFarmFriend != null) {
				oneFarmFriend.createRow(new OneFarmFriend.Params {
					friend = friend,
					friendType = type,
					canSend = canSend,
					clickMode = clickButton
				});
				oneFarmFriend.signalOnAskLives.AddListener(onAskLives);
				oneFarmFriend.signalOnSendLives.AddListener(onSendLives);
				oneFarmFriend.signalOnSendGift.AddListener(onSendGift);
				oneFarmFriend.signalOnVisit.AddListener(onVisit);
			}
		}

		//Messages
		private void updateMessagesList() {
			clearGrid(messagesGrid);
			visibleMessages = 0;
			messagesGrid.Reposition();
			// Unknown requests are cancelled before listing; the loop below also skips any that
			// remain, so they are never counted.
			Platform.Social.RequestsManager.Instance.cancelUnknownRequests();
			var requests = Platform.Social.RequestsManager.Instance.getIncomingRequests();
			if (requests.Count > 0) {
				foreach (var r in requests) {
					if (r.type != Platform.Social.Requests.RequestType.Unknown) {
						showRequest(r);
						visibleMessages++;
					}
				}
			}
			messagesGrid.Reposition();
			// Refreshes so the messages tab switches between SomeMessages and NoMessages for the
			// new count.
			refreshCurrentTab();
			// Scrolls the message list back to its start after the rows are rebuilt.
			scrollViewMessages.ResetPosition();
		}

		private void showRequest(Platform.Social.Requests.RequestInfo request) {
			GameObject oneFarmMessageGO = NGUITools.AddChild(messagesGrid.gameObject, prefabOneMessage);
			OneFarmMessage oneFarmMessage = oneFarmMessageGO.GetComponent<OneFarmMessage>();
			if (oneFarmMessage != null) {
				oneFarmMessage.createRow(new OneFarmMessage.Params {
					request = request
				});
				oneFarmMessage.signalAcceptClick.AddListener(acceptRequest);
				oneFarmMessage.signalCancelClick.AddListener(cancelRequest);
			}
		}


		private void clearGrid(UIGrid grid) {
			grid.Reposition();
			// Unity destroys objects at the end of the frame, so children are deactivated first to
			// hide them at once.
			foreach (Transform oneGo in grid.transform) {
				oneGo.gameObject.SetActive(false);
			}
			NGUITools.DestroyChildren(grid.transform);
			grid.Reposition();
		}

		//TABS
		private void refreshCurrentTab() {
			// tabsSprites[0] is the selected tab look and [1] the unselected one, so the list
			// needs at least two entries. The open tab's label turns brown (156,60,0) and the
			// other white.
			if (activeTab == OpenTab.MessagesTab) {
				activeTabLayout.setState(OpenTab.MessagesTab);
				messagesTabSprite.sprite2D = tabsSprites[0];
				friendsTabSprite.sprite2D = tabsSprites[1];

				friendsLabel.setColor(new  Color32(255,255,255,255));
				messagesLabel.setColor(new Color32(156,60,0,255));
				// Content state depends on connectivity: messages show SomeMessages or NoMessages
				// by visibleMessages, otherwise NoInternetConnection.
				if (isInternetConencted()) {
					drawMessageTab();
				} else {
					showNoInternet();
				}
			} else if (activeTab == OpenTab.FriendsTab) {
				activeTabLayout.setState(OpenTab.FriendsTab);
				messagesTabSprite.sprite2D = tabsSprites[1];
				friendsTabSprite.sprite2D = tabsSprites[0];
                
				messagesLabel.setColor(new Color32(255,255,255,255));
				friendsLabel.setColor(new Color32(156,60,0,255));
				if (isInternetConencted()) {
					drawFriendsTab();
				} else {
					showNoInternet();
				}
			}
		}

		private void openFriendsTab() {
			// Clicking the already open tab does nothing.
			if (activeTab != OpenTab.FriendsTab) {
				activeTab = OpenTab.FriendsTab;
				refreshCurrentTab();
			}
		}
		private void openMessageTab() {
			if (activeTab != OpenTab.MessagesTab) {
				activeTab = OpenTab.MessagesTab;
				refreshCurrentTab();
			}
		}

		private void showNoInternet() {
			tabContentLayout.setState(TabContent.NoInternetConnection);
		}

		private bool isInternetConencted() {
			// Both must hold: being online with friends not yet loaded still counts as no
			// connection.
			return ApiOnline.isOnline && Platform.Social.FriendsManager.Instance.areFriendsLoaded;
		}

		private void drawMessageTab() {
			if (visibleMessages > 0) {
				tabContentLayout.setState(TabContent.SomeMessages);
			} else {
				tabContentLayout.setState(TabContent.NoMessages);
			}
		}

		private void drawFriendsTab() {
			tabContentLayout.setState(TabContent.Friends);
		}

		//Callbacks
		private void onInviteFriendsClick() {
			// The invite is logged to analytics before the native invite dialog opens.
			Platform.Analytics.AnalyticsManager.Instance.logInviteFriendsAction(Platform.Analytics.AnalyticsManager.InviteReferrer.Farm_Friends_PopUp, Platform.Analytics.AnalyticsManager.InviteType.Invite_Clicked);
			Platform.Social.Routes.InviteFriends.showNativeInviteFriends();
		}
		private void onAcceptAllMessagesClick() {
			// After all requests are accepted, the list is rebuilt, which recounts visibleMessages
			// from the remaining incoming requests.
			Platform.Social.RequestsManager.Instance.acceptAllRequests();
			updateMessagesList();
		}
		//FRIENDS
		private void onAskLives(OneFarmFriend row) {
			// The row switches to the visit state before the request is sent, so its action button
			// cannot be pressed twice.
			row.setCanSend(false);
			Platform.Social.RequestsManager.Instance.sendRequest(Platform.Social.Requests.RequestType.AskLives, row.friend.playerId);
			onOneFriendButtonClicked();
		}

		private void onSendLives(OneFarmFriend row) {
			row.setCanSend(false);
			Platform.Social.RequestsManager.Instance.sendRequest(Platform.Social.Requests.RequestType.SendLives, row.friend.playerId);
			onOneFriendButtonClicked();
		}

		private void onSendGift(OneFarmFriend row) {
			row.setCanSend(false);
			Platform.Social.RequestsManager.Instance.sendRequest(Platform.Social.Requests.RequestType.SendLives, row.friend.playerId);
			onOneFriendButtonClicked();
		}

		private void acceptRequest(OneFarmMessage row) {
			Platform.Social.RequestsManager.Instance.acceptRequest(row.request);
			// The row is removed as soon as the request is accepted, without rebuilding the list.
			hideMessage(row);
		}
		private void cancelRequest(OneFarmMessage row) {
			Platform.Social.RequestsManager.Instance.cancelRequest(row.request);
			hideMessage(row);
		}

		private void onOneFriendButtonClicked() {
			if (hookOnOneFriendClicked != null)
				hookOnOneFriendClicked();
		}

		/// <summary>
		/// Removes one message row and refreshes the tab. Example: with visibleMessages at 1,
		/// removing the last row drops it to 0 and the tab shows NoMessages.
		/// </summary>
		private void hideMessage(OneFarmMessage row) {
			row.gameObject.SetActive(false);
			Destroy(row.gameObject);
			messagesGrid.Reposition();
			visibleMessages--;
			refreshCurrentTab();
		}
		private void onVisit(OneFarmFriend row) {
			// The popup is hidden before the visit signal carries the friend to listeners.
			hide();
			signalOnVisitFriend.Invoke(row.friend);
			onOneFriendButtonClicked();
		}

		private void onRefreshInternetClick() {
			// The loading indicator stays up through the troubleshoot attempt and the friends
			// load, then both grids are refilled. The success flag is not checked, so the friends
			// load runs either way.
			GameScene.activeScene.loading.show();
            Backend.OnlineTroubleshoot.OnlineTroubleshoot.tryFixOnlineIssue(delegate(bool success) {
				Platform.Social.FriendsManager.Instance.ensureFriendsLoaded(delegate {
					GameScene.activeScene.loading.hide();
					fillTabsWithContent();
				});
			});
		}

		//CREATION

		public static void createPopUp(GameScene parent, Params myParams, PopUp.Callback<FarmFriendsPopUp> callback) {
			// init runs before the caller's callback, so params and click mode are set when the
			// caller gets the popup.
			openPopUp(parent, "FarmFriendsPopUp", delegate(FarmFriendsPopUp popup) {
				popup.init(myParams);
				callback(popup);
			});
		}
	}
}
