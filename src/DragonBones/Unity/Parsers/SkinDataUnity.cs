/*
 * Converts a skin between the runtime SkinData and a serializable form in which its displays
 * dictionary becomes a list of key and display-list pairs, since Unity's serializer does not store
 * Dictionary fields. read flattens each pair through DisplayDataUnity.readList. getData rebuilds
 * the dictionary and passes the new skin as parent to every restored display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones.Unity.Parsers
{
    [System.Serializable]
    internal class SkinDataUnity
    {
        [UnityEngine.SerializeField]
        private string name = default (string);
        [UnityEngine.SerializeField]
        private List<DicDisplayData> displays = new List<DicDisplayData>();
        public SkinDataUnity()
        {
        }
        public SkinData getData(ArmatureData armatureData)
        {
            SkinData result = new SkinData();
            result.name = this.name;
            result.displays = new Dictionary<string, List<DisplayData>>(this.displays.Count);
            foreach (var display in this.displays)
            {
                // If two entries share a key, the later list replaces the earlier one.
                result.displays[display.key] = DisplayDataUnity.restoreList(display.list, result, armatureData);
            }
            return result;
        }
        static public SkinDataUnity read(SkinData skin, ArmatureData armatureData)
        {
            SkinDataUnity result = new SkinDataUnity();
            result.name = skin.name;
            foreach (System.Collections.Generic.KeyValuePair<System.String, System.Collections.Generic.List<DisplayData>> kv in skin.displays)
            {
                string key = kv.Key;
                List<DisplayData> value = kv.Value;
                var instance = new DicDisplayData()
                {
                    key = key, list = DisplayDataUnity.readList(value, armatureData)
                };
                result.displays.Add(instance);
            }
            return result;
        }
        /// <summary>
        /// One dictionary entry: the key and its displays, in the same order as the runtime list.
        /// </summary>
        [System.Serializable]
        private class DicDisplayData
        {
            [UnityEngine.SerializeField]
            public string key = default (string);
            [UnityEngine.SerializeField]
            public List<DisplayDataUnity> list = default (List<DisplayDataUnity>);
            public DicDisplayData()
            {
            }
        }
    }
}
