/*
 * Packs a display of any handled type into three fixed arrays plus a bone index array so that
 * Unity can serialize it, and turns it back into the matching runtime DisplayData subclass. read
 * writes the fields common to every display, then the extra ones for a mesh, bounding box or
 * image. getData switches on the stored type, fills the common fields through readBasicFields and
 * then fills that type's own slots. Some slots are shared between types, so their meaning depends
 * on intValues[0]. readList and restoreList apply these conversions to whole lists, and
 * restoreList also sets each display's parent skin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace DragonBones.Unity.Parsers
{
    [System.Serializable]
    internal class DisplayDataUnity
    {
        /// <summary>
        /// Slot layout of intValues: 0 is the display type, 1 the mesh offset or bounding box type,
        /// and 2 and 3 the mesh weight count and offset.
        /// </summary>
        private const int INT_DisplayData_type = 0;
        private const int INT_MeshDisplayData_offset = 1;
        private const int INT_MeshDisplayData_weight_count = 2;
        private const int INT_MeshDisplayData_weight_offset = 3;
        private const int INT_BoundingBoxDisplayData_boundingBox_type = 1;
        /// <summary>
        /// Slot layout of stringValues and floatValues: name and path first, then the six transform
        /// values. Float slots 6 and 7 hold the image pivot or the bounding box width and height.
        /// </summary>
        private const int STRING_DisplayData_name = 0;
        private const int STRING_DisplayData_path = 1;
        private const int FLOAT_DisplayData_transform_x = 0;
        private const int FLOAT_DisplayData_transform_y = 1;
        private const int FLOAT_DisplayData_transform_skew = 2;
        private const int FLOAT_DisplayData_transform_rotation = 3;
        private const int FLOAT_DisplayData_transform_scaleX = 4;
        private const int FLOAT_DisplayData_transform_scaleY = 5;
        private const int FLOAT_ImageDisplayData_pivot_x = 6;
        private const int FLOAT_ImageDisplayData_pivot_y = 7;
        private const int FLOAT_BoundingBoxDisplayData_boundingBox_width = 6;
        private const int FLOAT_BoundingBoxDisplayData_boundingBox_height = 7;
        /// <summary>
        /// Indices of weight bones in the armature's sorted bone list, where -1 marks a bone not
        /// found there. It stays null for displays that have no mesh weight.
        /// </summary>
        [UnityEngine.SerializeField]
        private int[] weightDataBonesIds = default (int[]);
        [UnityEngine.SerializeField]
        private int[] intValues = new int[4];
        [UnityEngine.SerializeField]
        private float[] floatValues = new float[8];
        [UnityEngine.SerializeField]
        private string[] stringValues = new string[2];
        public DisplayDataUnity()
        {
        }
        private DisplayData getData(ArmatureData armatureData)
        {
            // A type value outside the handled cases falls to default, and the method returns
            // null.
            DisplayType type = (DisplayType) this.intValues[0];
            switch(type)
            {
                case DisplayType.Image:
                    {
                        ImageDisplayData instance = new ImageDisplayData();
                        this.readBasicFields((instance));
                        instance.pivot.x = this.floatValues[6];
                        instance.pivot.y = this.floatValues[7];
                        return instance;
                    }

                case DisplayType.Mesh:
                    {
                        MeshDisplayData instance = new MeshDisplayData();
                        this.readBasicFields((instance));
                        instance.offset = this.intValues[1];

                        // Weight is rebuilt only when bone indices were saved, so a mesh whose
                        // weight had zero bones comes back with no weight at all.
                        if (this.weightDataBonesIds != null && this.weightDataBonesIds.Length > 0)
                        {
                            instance.weight = new WeightData();
                            instance.weight.count = this.intValues[2];
                            instance.weight.offset = this.intValues[3];

                            var count = this.weightDataBonesIds.Length;
                            // The indexed writes below need weight.bones to hold count entries.
                            GlobalListExtensions.ResizeList(instance.weight.bones, count);
                            for (var i = 0; i < count; i++)
                            {
                                var boneId = this.weightDataBonesIds[i];
                                // A negative index leaves that entry as it is. For example, ids
                                // [0, -1, 3] set bones[0] from sortedBones[0] and bones[2] from
                                // sortedBones[3].
                                if (boneId >= 0)
                                {
                                    instance.weight.bones[i] = armatureData.sortedBones[boneId];
                                }
                            }
                        }

                        return instance;
                    }

                case DisplayType.Armature:
                    ArmatureDisplayData instanceSprite = new ArmatureDisplayData();
                    this.readBasicFields((instanceSprite));
                    return instanceSprite;

                case DisplayType.BoundingBox:
                    var instanceBound = (new BoundingBoxDisplayData());
                    this.readBasicFields((instanceBound));
                    // For bounding boxes, intValues[1] holds the box type rather than a mesh
                    // offset.
                    instanceBound.boundingBox.type = (BoundingBoxType) (this.intValues[1]);
                    instanceBound.boundingBox.width = this.floatValues[6];
                    instanceBound.boundingBox.height = this.floatValues[7];
                    return instanceBound;

                default: break;
            }

            return null;
        }
        private void readBasicFields(DisplayData displayData)
        {
            displayData.type = (DisplayType) this.intValues[0];
            displayData.name = this.stringValues[0];
            displayData.path = this.stringValues[1];
            displayData.transform.x = this.floatValues[0];
            displayData.transform.y = this.floatValues[1];
            displayData.transform.skew = this.floatValues[2];
            displayData.transform.rotation = this.floatValues[3];
            displayData.transform.scaleX = this.floatValues[4];
            displayData.transform.scaleY = this.floatValues[5];
        }
        static private DisplayDataUnity read(DisplayData displayData, ArmatureData armatureData)
        {
            var result = new DisplayDataUnity();
            result.intValues[0] = (int)displayData.type;
            result.stringValues[0] = displayData.name;
            result.stringValues[1] = displayData.path;

            result.floatValues[0] = displayData.transform.x;
            result.floatValues[1] = displayData.transform.y;
            result.floatValues[2] = displayData.transform.skew;
            result.floatValues[3] = displayData.transform.rotation;
            result.floatValues[4] = displayData.transform.scaleX;
            result.floatValues[5] = displayData.transform.scaleY;

            // The extra fields are chosen by the type value. If the object is not the subclass
            // that the type names, the as cast yields null and those slots stay at zero.
            if (displayData.type == DisplayType.Mesh)
            {
                var displayDataAsMesh = displayData as MeshDisplayData;
                if (displayDataAsMesh != null)
                {
                    result.intValues[1] = displayDataAsMesh.offset;

                    if (displayDataAsMesh.weight != null)
                    {
                        result.intValues[2] = displayDataAsMesh.weight.count;
                        result.intValues[3] = displayDataAsMesh.weight.offset;

                        // A weight bone not found in armatureData.sortedBones is saved as -1,
                        // which getData then skips.
                        result.weightDataBonesIds = new int[displayDataAsMesh.weight.bones.Count];
                        for (int i = 0; i < displayDataAsMesh.weight.bones.Count; i++)
                        {
                            result.weightDataBonesIds[i] = armatureData.sortedBones.IndexOf(displayDataAsMesh.weight.bones[i]);
                        }
                    }
                }
            }
            else if (displayData.type == DisplayType.BoundingBox)
            {
                var displayAsBndingBox = displayData as BoundingBoxDisplayData;
                if (displayAsBndingBox != null)
                {
                    result.intValues[1] = (int)displayAsBndingBox.boundingBox.type;
                    result.floatValues[6] = displayAsBndingBox.boundingBox.width;
                    result.floatValues[7] = displayAsBndingBox.boundingBox.height;
                }
            }
            else if (displayData.type == DisplayType.Image)
            {
                var displayAsImage = displayData as ImageDisplayData;
                if (displayAsImage != null)
                {
                    result.floatValues[6] = displayAsImage.pivot.x;
                    result.floatValues[7] = displayAsImage.pivot.y;
                }
            }


            return result;
        }
        /// <summary>
        /// Rebuilds a list of displays in order. An entry whose type getData does not handle stays
        /// null in the result, keeping indices aligned, and gets no parent.
        /// </summary>
        static public List<DisplayData> restoreList(List<DisplayDataUnity> list, SkinData parent, ArmatureData armatureData)
        {
            var result = new List<DisplayData>();
            var length = list.Count;
            // Writing result[i] below needs the new list to already hold length entries.
            GlobalListExtensions.ResizeList(result, length);

            for (int i = 0; i < length; i++)
            {
                result[i] = list[i].getData(armatureData);
                if (result[i] != null)
                {
                    result[i].parent = parent;
                }
            }
            return result;
        }
        /// <summary>
        /// Converts each display in order, using armatureData to turn mesh weight bones into
        /// indices.
        /// </summary>
        static public List<DisplayDataUnity> readList(List<DisplayData> list, ArmatureData armatureData)
        {
            var result = new List<DisplayDataUnity>();
            foreach (DisplayData _i in list)
            {
                result.Add(read(_i, armatureData));
            }
            return result;
        }
    }
}
