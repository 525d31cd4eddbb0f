/*
 * One named animation of a DragonBones file, as the inspector and SerObject set it: the file, the
 * clip name and the range of the random pause between runs. Valid when the file's armature has an
 * animation of that name; its duration is that animation's, in seconds.
 */
using System;

namespace DragonBones.Unity
{
    [Serializable]
    public class DragonBonesClip
    {
        public DragonBonesFile parentFile;
        public string clipName;
        public float minPause;
        public float maxPause;

        public static bool isValid(DragonBonesClip clip)
        {
            return clip != null && clip.getAnimation() != null;
        }

        public float getDuration()
        {
            var animation = getAnimation();
            return animation != null ? animation.duration : 0.0f;
        }

        public void warmUp()
        {
            UIDragonBones.warmUpWithClip(this);
        }

        private AnimationData getAnimation()
        {
            if (parentFile == null || string.IsNullOrEmpty(clipName))
            {
                return null;
            }
            var armature = parentFile.armatureData;
            AnimationData animation;
            return armature != null && armature.animations.TryGetValue(clipName, out animation) ? animation : null;
        }
    }
}
