/*
 * Converts an armature between the runtime ArmatureData graph and a flat form that Unity can
 * serialize. readArmatures walks each armature of a DragonBonesData and replaces object references
 * with plain values: the canvas becomes a Vector4, the default animation and skin become names,
 * and bone and slot parents become indices into the sorted bone list. writeArmatures goes the
 * other way through getData, which rebuilds bones first, then slots, animations and skins, and
 * finally resolves the default names against the rebuilt dictionaries. Bones must exist before
 * slots and skins, since both look up bones by index in result.sortedBones.
 */
using System.Collections.Generic;
using UnityEngine;
namespace DragonBones.Unity.Parsers
{
    [System.Serializable]
    internal class ArmatureDataUnity
    {
        [UnityEngine.SerializeField]
        private uint frameRate = default (uint);
        [UnityEngine.SerializeField]
        private float scale = default (float);
        [UnityEngine.SerializeField]
        private string name = default (string);
        /// <summary>
        /// Holds the canvas as x, y, width and height in the x, y, z and w components; getData and
        /// readArmature both keep this mapping.
        /// </summary>
        [UnityEngine.SerializeField]
        private Vector4 canvas = default (Vector4);
        /// <summary>
        /// Name of the default animation, or null when the armature has none; it is resolved back
        /// to an AnimationData only after the animations are rebuilt.
        /// </summary>
        [UnityEngine.SerializeField]
        private string defaultAnimation = default (string);
        [UnityEngine.SerializeField]
        private string defaultSkin = default (string);
        /// <summary>
        /// Bones in sorted order; each entry's parentIndex points into this same list, so its order
        /// must match result.sortedBones when rebuilding.
        /// </summary>
        [UnityEngine.SerializeField]
        private List<BoneDataUnity> sortedBones = new List<BoneDataUnity>();
        [UnityEngine.SerializeField]
        private List<SlotDataUnity> sortedSlots = new List<SlotDataUnity>();
        [UnityEngine.SerializeField]
        private List<AnimationDataUnity> animations = new List<AnimationDataUnity>();
        [UnityEngine.SerializeField]
        private List<SkinDataUnity> skins = new List<SkinDataUnity>();
        public ArmatureDataUnity()
        {
        }
        private ArmatureData getData()
        {
            ArmatureData data = new ArmatureData();

            data.frameRate = this.frameRate;
            data.scale = this.scale;
            data.name = this.name;
            // An ArmatureData may already carry a canvas; one is created only when it is null, and
            // its fields are then overwritten.
            if (data.canvas == null)
            {
                data.canvas = new CanvasData();
            }
            data.canvas.x = this.canvas.x;
            data.canvas.y = this.canvas.y;
            data.canvas.width = this.canvas.z;
            data.canvas.height = this.canvas.w;



            // Order matters: readSlots and readSkins index into result.sortedBones, which
            // readBones fills.
            this.readBones(data);
            this.readSlots(data);
            this.readAnimations(data);
            this.readSkins(data);

            // The null check comes first because Dictionary.ContainsKey throws on a null key; a
            // name not found among the rebuilt animations leaves defaultAnimation unset.
            if (this.defaultAnimation != null && data.animations.ContainsKey(this.defaultAnimation))
            {
                data.defaultAnimation = data.animations[this.defaultAnimation];
            }
            if (this.defaultSkin != null && data.skins.ContainsKey(this.defaultSkin))
            {
                data.defaultSkin = data.skins[this.defaultSkin];
            }




            return data;
        }
        private void readBones(ArmatureData result)
        {
            // The indexed writes below need result.sortedBones to hold at least as many entries as
            // this.sortedBones.
            if (result.sortedBones.Count != this.sortedBones.Count)
            {
                GlobalListExtensions.ResizeList(result.sortedBones, this.sortedBones.Count);
            }

            int index = 0;
            result.bones = new Dictionary<string, BoneData>(this.sortedBones.Count);

            foreach (BoneDataUnity bone in this.sortedBones)
            {
                BoneData instance = bone.getData();
                result.sortedBones[index] = instance;
                // Two bones with the same name share one dictionary entry, with the later one
                // winning, while both stay in sortedBones.
                result.bones[instance.name] = instance;

                index++;
            }

            // Parents are linked in a second pass so that a parentIndex may point at any bone,
            // including one later in the list. An index of -1 means no parent; for example,
            // parentIndex 2 links the bone to result.sortedBones[2].
            index = 0;
            foreach (BoneData bone in result.sortedBones)
            {
                var parentIndex = this.sortedBones[index].parentIndex;
                if (parentIndex >= 0)
                {
                    bone.parent = result.sortedBones[parentIndex];
                }
                index++;
            }
        }
        private void readSlots(ArmatureData result)
        {
            if (result.sortedSlots.Count != this.sortedSlots.Count)
            {
                GlobalListExtensions.ResizeList(result.sortedSlots, this.sortedSlots.Count);
            }


            result.slots = new Dictionary<string, SlotData>(this.sortedSlots.Count);

            int index = 0;
            foreach (SlotDataUnity slot in this.sortedSlots)
            {
                SlotData instance = slot.getData();
                result.sortedSlots[index] = instance;
                result.slots[instance.name] = instance;

                // A negative parentIndex leaves the slot without a parent bone; otherwise it
                // indexes bones already rebuilt by readBones.
                if (slot.parentIndex >= 0)
                {
                    instance.parent = result.sortedBones[slot.parentIndex];
                }

                index++;
            }
        }
        private void readAnimations(ArmatureData result)
        {
            result.animations = new Dictionary<string, AnimationData>(this.animations.Count);

            foreach (AnimationDataUnity animation in this.animations)
            {
                AnimationData animationData = animation.getData();
                // A repeated animation name overwrites the dictionary entry but is still appended
                // again to animationNames.
                result.animations[animationData.name] = animationData;
                result.animationNames.Add(animationData.name);
                animationData.parent = result;
            }
        }
        private void readSkins(ArmatureData result)
        {
            result.skins = new Dictionary<string, SkinData>(this.skins.Count);

            foreach (SkinDataUnity skin in this.skins)
            {
                // The armature is passed in so that mesh displays in the skin can resolve their
                // weight bone indices against result.sortedBones.
                SkinData skinData = skin.getData(result);
                result.skins[skinData.name] = skinData;
                skinData.parent = result;
            }
        }
        static private ArmatureDataUnity readArmature(ArmatureData armature)
        {
            ArmatureDataUnity result = new ArmatureDataUnity();

            result.frameRate = armature.frameRate;
            result.scale = armature.scale;
            result.name = armature.name;
            result.canvas = new Vector4(armature.canvas.x, armature.canvas.y, armature.canvas.width, armature.canvas.height);
            // Defaults are stored by name so they can be looked up again after the animation and
            // skin dictionaries are rebuilt.
            result.defaultAnimation = null;
            if (armature.defaultAnimation != null)
            {
                result.defaultAnimation = armature.defaultAnimation.name;
            }
            if (armature.defaultSkin != null)
            {
                result.defaultSkin = armature.defaultSkin.name;
            }



            result.sortedBones = new List<BoneDataUnity>();
            foreach (BoneData bone in armature.sortedBones)
            {
                BoneDataUnity instance = BoneDataUnity.read(bone);
                // IndexOf yields -1 for a bone whose parent is null or is not in sortedBones, and
                // readBones treats that as no parent.
                instance.parentIndex = armature.sortedBones.IndexOf(bone.parent);
                result.sortedBones.Add(instance);
            }

            result.sortedSlots = new List<SlotDataUnity>();
            foreach (SlotData slot in armature.sortedSlots)
            {
                SlotDataUnity instance = SlotDataUnity.read(slot);
                instance.parentIndex = armature.sortedBones.IndexOf(slot.parent);
                result.sortedSlots.Add(instance);
            }


            result.animations = new List<AnimationDataUnity>();
            // Animations and skins are taken in dictionary value order; getData keys them by name
            // again, so this order only affects the order of animationNames.
            foreach (AnimationData animation in armature.animations.Values)
            {
                AnimationDataUnity animationDataUnity = AnimationDataUnity.read(animation);
                result.animations.Add(animationDataUnity);
            }


            result.skins = new List<SkinDataUnity>();
            foreach (SkinData skin in armature.skins.Values)
            {
                SkinDataUnity instance = SkinDataUnity.read(skin, armature);
                result.skins.Add(instance);
            }


            return result;
        }
        static public List<ArmatureDataUnity> readArmatures(DragonBonesData data)
        {
            var result = new List<ArmatureDataUnity>();
            foreach (ArmatureData armature in data.armatures.Values)
            {
                result.Add(readArmature(armature));
            }
            return result;
        }
        /// <summary>
        /// Rebuilds every serialized armature into data, keyed by armature name. The first one
        /// becomes data.stage unless a stage is already set, and each armature's parent is set to
        /// data.
        /// </summary>
        static public void writeArmatures(DragonBonesData data, List<ArmatureDataUnity> armatures)
        {

            foreach (ArmatureDataUnity armature in armatures)
            {
                ArmatureData readData = armature.getData();
                data.armatures[armature.name] = readData;
                data.armatureNames.Add(armature.name);
                if (data.stage == null)
                {
                    data.stage = readData;
                }
                readData.parent = data;
            }
        }
    }
}
