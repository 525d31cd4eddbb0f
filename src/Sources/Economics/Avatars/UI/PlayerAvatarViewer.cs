/*
 * PlayerAvatarViewer shows an avatar image and a farm level label, and copies the image into every
 * sprite state of a UIButton when one exists. PlayerAvatarAutoUpdate, on the same object, listens
 * to Api's player-updated signal while enabled and redraws the viewer only when the avatar, farm
 * level or photo changed. A positive avatar id picks a stored default sprite; zero or less shows
 * default 0 and hands the photo URL to the WebSprite.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Sources.Economics.Avatars.UI {
    public class PlayerAvatarAutoUpdate : MonoBehaviour {
        PlayerAvatarViewer avatar;
        /// <summary>
        /// -1 and null start values make the first update normally redraw.
        /// </summary>
        int lastAvatar = -1;
        int lastFarmLevel = -1;
        string lastPhoto;

        void Awake() {
            avatar = gameObject.GetComponent<PlayerAvatarViewer>();

            avatar.facebookPhoto.putInCache = true;
        }

        void Start() {
            // Draws the current player once, even before any signal arrives.
            updateAvatar(Api.Instance.currentPlayer);
        }

        void OnEnable() {
            // Subscribed only while enabled; OnDisable removes the same listener.
            Api.Instance.signalPlayerUpdated.AddListener(updateAvatar);
        }

        void OnDisable() {
            Api.Instance.signalPlayerUpdated.RemoveListener(updateAvatar);
        }

        void updateAvatar(PlayerShort player) {
            if (lastAvatar != player.avatar || lastFarmLevel != player.builder.farmLevel || lastPhoto != player.photo) {
                lastAvatar = player.avatar;
                lastFarmLevel = player.builder.farmLevel;
                lastPhoto = player.photo;

                avatar.changeAvatar(player);
            }
        }
    }

    public class PlayerAvatarViewer : MonoBehaviour {
        public UILabel labelFarmLevel;
        public WebSprite facebookPhoto;

        UIButton _button;

        UIButton button {
            get {
                // Looked up once and cached.
                if (_button == null) {
                    _button = GetComponent<UIButton>();
                }

                return _button;
            }
        }

        public void init() {
        }

        void setAvatar(Sprite sprite) {
            facebookPhoto.setSprite(sprite);

            if (button != null) {
                button.disabledSprite2D = sprite;
                button.hoverSprite2D = sprite;
                button.normalSprite2D = sprite;
                button.pressedSprite2D = sprite;
            }
        }

        void setAvatarImage(int avatarId, string photo) {
            // E.g. id 3 shows default sprite 3; id 0 shows default 0 and then loads the photo.
            if (avatarId > 0) {
                Sprite sprite_default = GlobalIconStorage.Instance.getDefaultAvatar(avatarId);

                setAvatar(sprite_default);
            } else {
                Sprite sprite_default = GlobalIconStorage.Instance.getDefaultAvatar(0);

                setAvatar(sprite_default);

                // Default 0 stays shown as a placeholder until the photo URL is loaded.
                facebookPhoto.spriteUrl = photo;
            }
        }

        void setFarmLevel(int level) {
            if (labelFarmLevel != null)
                labelFarmLevel.text = level.ToString();
        }

        public void changeAvater(Sources.Platform.Social.Requests.RequestInfo request) {
            setAvatarImage(request.avatar, request.photo);

            setFarmLevel(request.farmLevel);
        }

        public void changeAvatar(PlayerShort player) {
            setAvatarImage(player.avatar, player.photo);

            setFarmLevel(player.builder.farmLevel);
        }
    }
}
