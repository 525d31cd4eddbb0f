/*
 * Builds the armature of a DragonBonesFile for a UIDragonBones: every image and mesh display of the
 * default skin gets the file's sprite of its path (else its name) as its texture region, one slot
 * per slot data comes from the slot creator, and the armature runs on a clock of its own, which
 * the widget advances each frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones.Unity
{
    public static class UIDragonBonesManager
    {
        public static Armature buildArmature(DragonBonesFile file, UIDragonBones proxy, ISlotCreator slotCreator)
        {
            var armatureData = file != null ? file.armatureData : null;
            if (armatureData == null)
            {
                return null;
            }
            if (armatureData.defaultSkin != null)
            {
                foreach (var displays in armatureData.defaultSkin.displays.Values)
                {
                    foreach (var display in displays)
                    {
                        bindTexture(display, file);
                    }
                }
            }
            var slots = new List<Slot>();
            for (var i = 0; i < armatureData.sortedSlots.Count; i++)
            {
                slots.Add(slotCreator.createSlot());
            }
            var armature = new Armature();
            armature.Init(armatureData, proxy, slots, new WorldClock());
            return armature;
        }

        private static void bindTexture(DisplayData display, DragonBonesFile file)
        {
            var image = display as ImageDisplayData;
            var mesh = display as MeshDisplayData;
            if ((image == null || image.texture != null) && (mesh == null || mesh.texture != null))
            {
                return;
            }
            var sprite = findSprite(file, display.path) ?? findSprite(file, display.name);
            if (sprite == null || sprite.texture == null)
            {
                return;
            }
            var texture = new UITextureData { atlasTexture = sprite.texture };
            var rect = sprite.rect;
            texture.region.x = rect.x;
            texture.region.y = rect.y;
            texture.region.width = rect.width;
            texture.region.height = rect.height;
            if (image != null)
            {
                image.texture = texture;
            }
            else
            {
                mesh.texture = texture;
            }
        }

        private static Sprite findSprite(DragonBonesFile file, string name)
        {
            Sprite sprite;
            return name != null && file.sprites.dictionary.TryGetValue(name, out sprite) ? sprite : null;
        }
    }
}
