/*
 * Serializable container for a whole DragonBones data set, built from JSON and turned back into a
 * runtime DragonBonesData on demand. readFromJson parses the JSON, copies the header fields and
 * the binary arrays, and flattens every armature through ArmatureDataUnity. readDragonBonesData
 * rebuilds the runtime object once and caches it. disposeData drops the cache so that the next
 * call rebuilds it.
 */
using System.Collections.Generic;
using UnityEngine;
namespace DragonBones.Unity.Parsers
{
    [System.Serializable]
    public class DragonBonesDataUnity
    {
        [UnityEngine.SerializeField]
        private string name = string.Empty;
        [UnityEngine.SerializeField]
        private string version = string.Empty;
        //binary
        [UnityEngine.SerializeField]
        private short[] intArray = default (short[]);
        [UnityEngine.SerializeField]
        private float[] floatArray = default (float[]);
        [UnityEngine.SerializeField]
        private short[] frameIntArray = default (short[]);
        [UnityEngine.SerializeField]
        private float[] frameFloatArray = default (float[]);
        [UnityEngine.SerializeField]
        private short[] frameArray = default (short[]);
        [UnityEngine.SerializeField]
        private ushort[] timelineArray = default (ushort[]);

        /// <summary>
        /// This value is used when the asset has no stored frame rate; readFromJson overwrites it.
        /// </summary>
        [UnityEngine.SerializeField]
        private uint frameRate = 24;
        [UnityEngine.SerializeField]
        private List<uint> frameIndices = default (List<uint>);
        [UnityEngine.SerializeField]
        private List<ArmatureDataUnity> armatures = default (List<ArmatureDataUnity>);



        /// <summary>
        /// Not serialized, so the cache is empty after Unity loads the asset and is filled by the
        /// first readDragonBonesData call.
        /// </summary>
        [System.NonSerialized]
        private DragonBonesData cachedData = null;
        public DragonBonesDataUnity()
        {
        }
        /// <summary>
        /// Only array references are assigned, so this object and data share the same arrays.
        /// </summary>
        private void saveBinaryArray(DragonBonesData data)
        {
            this.intArray = data.intArray;
            this.floatArray = data.floatArray;
            this.frameIntArray = data.frameIntArray;
            this.frameFloatArray = data.frameFloatArray;
            this.frameArray = data.frameArray;
            this.timelineArray = data.timelineArray;
        }
        private void readBinaryArray(DragonBonesData output)
        {
            output.intArray = this.intArray;
            output.floatArray = this.floatArray;
            output.frameIntArray = this.frameIntArray;
            output.frameFloatArray = this.frameFloatArray;
            output.frameArray = this.frameArray;
            output.timelineArray = this.timelineArray;
        }
        static public DragonBonesDataUnity readFromJson(string json)
        {
            var data = DragonBonesParser.loadDragonBonesDataFromJSON(json);

            var result = new DragonBonesDataUnity();
            result.name = data.name;
            result.version = data.version;
            result.frameRate = data.frameRate;
            result.saveBinaryArray(data);
            result.frameIndices = data.frameIndices;
            result.armatures = ArmatureDataUnity.readArmatures(data);

            return result;
        }
        public DragonBonesData readDragonBonesData()
        {
            // Every call after the first returns the same instance until disposeData runs, so any
            // changes callers make to it persist in the cache.
            if (this.cachedData != null)
            {
                return this.cachedData;
            }

            this.cachedData = new DragonBonesData();
            this.cachedData.autoSearch = false;
            this.cachedData.name = this.name;
            this.cachedData.version = this.version;
            this.cachedData.frameRate = this.frameRate;
            ArmatureDataUnity.writeArmatures(this.cachedData, this.armatures);
            this.readBinaryArray(this.cachedData);
            // frameIndices is shared by reference with this object, like the binary arrays.
            this.cachedData.frameIndices = this.frameIndices;

            return this.cachedData;
        }
        public void disposeData()
        {
            this.cachedData = null;
        }
    }
}
