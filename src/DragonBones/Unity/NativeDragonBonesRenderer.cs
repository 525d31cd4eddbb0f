/*
 * Plays DragonBones clips on a world (non-NGUI) object, as SerObject uses it: the clip runs on a
 * UIDragonBones player on the same object, which takes the renderer's colour. Width and height
 * are the world size the clip is fitted to (nothing is drawn in this build).
 */
using UnityEngine;

namespace DragonBones.Unity
{
    public class NativeDragonBonesRenderer : MonoBehaviour, IDragonBonesRenderer
    {
        public Color color = Color.white;
        public float width = 1.0f;
        public float height = 1.0f;

        private UIDragonBones _player;

        private UIDragonBones player
        {
            get
            {
                if (_player == null)
                {
                    _player = gameObject.AddMissingComponent<UIDragonBones>();
                }
                return _player;
            }
        }

        public DragonBonesClip clip
        {
            get { return player.clip; }
        }

        private void Update()
        {
            player.color = color;
        }

        public void playCurrentClip(int times = 1, CallbackVoid callback = null)
        {
            player.playCurrentClip(times, callback);
        }

        public void playClip(DragonBonesClip newClip, int times = 1, CallbackVoid callback = null)
        {
            player.playClip(newClip, times, callback);
        }

        public void playInifiniteClip(DragonBonesClip newClip)
        {
            player.playInifiniteClip(newClip);
        }

        public void playInfiniteCurrentClip()
        {
            player.playInfiniteCurrentClip();
        }

        public void setTimeScale(float scale)
        {
            player.setTimeScale(scale);
        }
    }
}
