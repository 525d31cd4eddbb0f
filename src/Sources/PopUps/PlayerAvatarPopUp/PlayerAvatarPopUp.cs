/*
 * Avatar picker. Each OneAvatarButton gets its list index as id. Clicking one marks it selected,
 * raises signalOnAvatarClick and starts closing, and closing queues a ChangeAvatarAction with the
 * selected index. Slot 0 shows the social photo: while the player is not socially logged in,
 * clicking it starts a login instead of selecting, and the photo is refreshed when login returns.
 */
using System;
using System.Collections.Generic;
using Sources.Backend.PendingActions;
using Sources.Platform;
using Sources.Platform.Social.Routes;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Sources.PopUps.PlayerAvatarPopUp {
    public class PlayerAvatarPopUp : PopUp {
        public WebSprite facebookPhoto;

        public List<OneAvatarButton> allButtons;
        public Sprite avatarConnectToFacebook;

        /// <summary>
        /// -1 means nothing is selected, so the first assignment never hides a check mark.
        /// </summary>
        private int selected = -1;

        public SignalVoid signalOnAvatarClick = new SignalVoid();

        public int selectedAvatar {
            get {
                return selected;
            }
            // Moves the check mark from the old index to the new one. Indexes outside allButtons
            // get no mark but are still stored.
            set {
                if (selected != value) {
                    if (selected >= 0 && selected < allButtons.Count) {
                        allButtons[selected].hideChechMark();
                    }
                    if (value >= 0 && value < allButtons.Count) {
                        allButtons[value].showChechMark();
                    }
                    selected = value;
                }
            }
        }

        private void onNormalAvatarClick(int id) {
            selectedAvatar = id;
            signalOnAvatarClick.Invoke();
            hideInitiated();
        }

        private void onClick(int id) {
            if (id == 0 && !ApiAuth.Instance.isSocialLoggedIn) {
                startSocialLogIn();
            } else {
                onNormalAvatarClick(id);
            }
        }

		void Start () {
            title = Translation._("Avatars");
        }

        void startSocialLogIn() {
            SocialLoginRoute.logIn(GameScene.activeScene, (success) => {
                updateFacebookPhotoMode();
            });
        }

        void sendAction() {
            ChangeAvatarAction act = new ChangeAvatarAction();
            act.avatar = selectedAvatar;
            ApiPendingActions.Instance.addAction(act);
        }
        
        void updateFacebookPhotoMode() {
            if (ApiAuth.Instance.isSocialLoggedIn) {
                // Shows a default avatar first, then assigns the player's photo URL with caching
                // on.
                facebookPhoto.setSprite(GlobalIconStorage.Instance.getDefaultAvatar(0));
                facebookPhoto.putInCache = true;
                facebookPhoto.spriteUrl = Api.Instance.currentPlayer.photo;
            } else {
                facebookPhoto.setSprite(avatarConnectToFacebook);
            }

        }

        void init() {
            for (int i = 0; i < allButtons.Count; ++i) {
                allButtons[i].avatarId = i;
                if (i != selected) {
                    allButtons[i].hideChechMark();
                }
                allButtons[i].signalOnButtonClick.AddListener(onClick);
            }


            // Selects slot 0 first; the player's stored avatar then replaces it, which moves the
            // check mark again.
            if (selected <= 0) {
                selectedAvatar = 0;
            }

            updateFacebookPhotoMode();

            selectedAvatar = Api.Instance.currentPlayer.avatar;

            // Fires on every close, so the action is queued even when the selection did not
            // change.
            signalOnClose.AddListener(sendAction);
        }


        public static void createPopUp(GameScene parent) {
            openPopUp(parent, "PlayerAvatarPopUp", (PlayerAvatarPopUp popup) => {
                popup.init();
            });
        }
	}
}
