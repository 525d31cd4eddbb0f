/*
 * Stores one bone's name, length, inherit flags and transform in arrays that Unity can serialize,
 * and converts them to and from the runtime BoneData. read fills the arrays from a BoneData and
 * getData builds a new BoneData from them. Both use the same slot layout, so the two must change
 * together.
 */
using System;
using UnityEngine;

namespace DragonBones.Unity.Parsers
{
    [System.Serializable]
    internal class BoneDataUnity
    {
        /// <summary>
        /// Slot layout of inherit: 0 translation, 1 rotation, 2 scale, 3 reflection.
        /// </summary>
        private const int INHERIT_TRANSLATION = 0;
        private const int INHERIT_ROTATION = 1;
        private const int INHERIT_SCALE = 2;
        private const int INHERIT_REFLECTION = 3;
        /// <summary>
        /// Slot layout of transform: 0 x, 1 y, 2 skew, 3 rotation, 4 scaleX, 5 scaleY.
        /// </summary>
        private const int TRANSFORM_X = 0;
        private const int TRANSFORM_Y = 1;
        private const int TRANSFORM_SKEW = 2;
        private const int TRANSFORM_ROTATION = 3;
        private const int TRANSFORM_SCALE_X = 4;
        private const int TRANSFORM_SCALE_Y = 5;
        [UnityEngine.SerializeField]
        private string name = default (string);
        [UnityEngine.SerializeField]
        private float length = default (float);
        /// <summary>
        /// Index of the parent bone in the armature's sorted bone list, or -1 for none;
        /// ArmatureDataUnity sets it, not read.
        /// </summary>
        [UnityEngine.SerializeField]
        public int parentIndex;
        [UnityEngine.SerializeField]
        private bool[] inherit = new bool[4];
        [UnityEngine.SerializeField]
        private float[] transform = new float[6];
        public BoneDataUnity()
        {
        }
        public BoneData getData()
        {
            // The nested transform initializer has no new, so it assigns into the transform object
            // that the new BoneData already holds instead of replacing it.
            return new BoneData()
            {
                name = this.name, inheritReflection = this.inherit[3], inheritScale = this.inherit[2], inheritRotation = this.inherit[1]
                    , inheritTranslation = this.inherit[0], transform = { x = this.transform[0], y = this.transform[1], skew = this.transform[2], rotation = this.transform[3], scaleX = this.transform[4], scaleY = this.transform[5] }
                    , length = this.length
            };
        }
        static public BoneDataUnity read(BoneData bone)
        {
            BoneDataUnity result = new BoneDataUnity();
            result.name = bone.name;
            result.inherit[3] = bone.inheritReflection;
            result.inherit[2] = bone.inheritScale;
            result.inherit[1] = bone.inheritRotation;
            result.inherit[0] = bone.inheritTranslation;
            result.transform[0] = bone.transform.x;
            result.transform[1] = bone.transform.y;
            result.transform[2] = bone.transform.skew;
            result.transform[3] = bone.transform.rotation;
            result.transform[4] = bone.transform.scaleX;
            result.transform[5] = bone.transform.scaleY;
            result.length = bone.length;
            return result;
        }
    }
}
