using UnityEngine;
using UnityEngine.Serialization;


namespace DragonBones.Unity
{
    public interface IDragonBonesRenderer
    {
        /// <summary>
        /// Play current animation
        /// </summary>
        void playCurrentClip(int times = 1, CallbackVoid callback = null);

        /// <summary>
        /// Change animation and play it
        /// </summary>
        void playClip(DragonBonesClip newClip, int times = 1, CallbackVoid callback = null);

        /// <summary>
        /// Change animation and play infinitely
        /// </summary>
        void playInifiniteClip(DragonBonesClip newClip);

        void playInfiniteCurrentClip();

        void setTimeScale(float scale);

        DragonBonesClip clip { get; }
    }
}
