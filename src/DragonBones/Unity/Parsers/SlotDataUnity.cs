/*
 * Stores one slot's name, blend mode, display index, z order and color transform in serializable
 * fields, and converts them to and from the runtime SlotData. The integer settings and color
 * offsets share intValues, while the four color multipliers go into a Vector4. read and getData
 * must use the same layout.
 */
using System;
using UnityEngine;
namespace DragonBones.Unity.Parsers
{
    [System.Serializable]
    internal class SlotDataUnity
    {
        /// <summary>
        /// Slot layout of intValues. The offsets run alpha, red, green, blue, while colorMultiplier
        /// runs red, green, blue, alpha in x, y, z, w.
        /// </summary>
        private const int BLEND_MODE = 0;
        private const int DISPLAY_INDEX = 1;
        private const int Z_ORDER = 2;
        private const int COLOR_ALPHA_OFFSET = 3;
        private const int COLOR_RED_OFFSET = 4;
        private const int COLOR_GREEN_OFFSET = 5;
        private const int COLOR_BLUE_OFFSET = 6;
        [UnityEngine.SerializeField]
        private string name = default (string);
        [UnityEngine.SerializeField]
        private Vector4 colorMultiplier = default (Vector4);
        /// <summary>
        /// Index of the parent bone in the armature's sorted bone list, or -1 for none;
        /// ArmatureDataUnity fills it in.
        /// </summary>
        [UnityEngine.SerializeField]
        public int parentIndex;
        [UnityEngine.SerializeField]
        private int[] intValues = new int[7];
        public SlotDataUnity()
        {
        }
        public SlotData getData()
        {
            SlotData result = new SlotData();
            result.name = this.name;
            // The blend mode enum is stored as its integer value and cast back here.
            result.blendMode = (BlendMode) this.intValues[0];
            result.displayIndex = this.intValues[1];
            result.zOrder = this.intValues[2];
            result.color = SlotData.CreateColor();
            result.color.alphaOffset = this.intValues[3];
            result.color.redOffset = this.intValues[4];
            result.color.greenOffset = this.intValues[5];
            result.color.blueOffset = this.intValues[6];

            result.color.redMultiplier = this.colorMultiplier.x;
            result.color.greenMultiplier = this.colorMultiplier.y;
            result.color.blueMultiplier = this.colorMultiplier.z;
            result.color.alphaMultiplier = this.colorMultiplier.w;
            return result;
        }
        static public SlotDataUnity read(SlotData slot)
        {
            SlotDataUnity result = new SlotDataUnity();
            result.name = slot.name;

            result.intValues[0] = (int)slot.blendMode;
            result.intValues[1] = slot.displayIndex;
            result.intValues[2] = slot.zOrder;
            result.intValues[3] = slot.color.alphaOffset;
            result.intValues[4] = slot.color.redOffset;
            result.intValues[5] = slot.color.greenOffset;
            result.intValues[6] = slot.color.blueOffset;

            result.colorMultiplier.x = slot.color.redMultiplier;
            result.colorMultiplier.y = slot.color.greenMultiplier;
            result.colorMultiplier.z = slot.color.blueMultiplier;
            result.colorMultiplier.w = slot.color.alphaMultiplier;
            return result;
        }
    }
}
