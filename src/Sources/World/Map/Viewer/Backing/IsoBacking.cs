/*
 * Bakes static map objects into plain child sprites of this backing. Each object gets a GameObject
 * with the same screen position and anchor-based depth as IsoTransform.Position uses, plus its
 * current sprite from MapConfig, its flips and a dark grey tint when is_black. The BackingNode is
 * stored on the SerObject so its colour can be changed later, and Destroy removes every baked
 * object and empties the list.
 */
using System.Collections.Generic;
using Sources.World.Map.Config;
using Sources.World.Map.Entities;
using Sources.World.Map.Isometry;
using UnityEngine;

namespace Sources.World.Map.Viewer.Backing
{
    // Static groups are drawn as plain sprites with no click, state or tween.
    public class IsoBacking : MonoBehaviour
    {
        public class BackingNode
        {
            public SpriteRenderer renderer;

            public void SetColor(Color color)
            {
                renderer.color = color;
            }
        }

        private readonly List<GameObject> baked = new List<GameObject>();

        public void bakeIsoObject(SerObject obj)
        {
            var go = new GameObject("baked_" + baked.Count);
            go.transform.parent = transform;
            Vector3 p = Isometric.IsoToScreen(obj.position);
            p.z = Isometric.IsoToScreen(obj.position + obj.sortingAnchor).z + obj.sortingConstant;
            go.transform.position = p;
            var node = new BackingNode { renderer = go.AddComponent<SpriteRenderer>() };
            node.renderer.sprite = MapConfig.Instance.mapSprites.getValue(obj.getCurrentSpriteName());
            node.renderer.flipX = obj.flipX;
            node.renderer.flipY = obj.flipY;
            if (obj.is_black)
                node.SetColor(new Color32(80, 80, 80, 255));
            obj.bakedNode = node;
            baked.Add(go);
        }

        public void finishBaking()
        {
        }

        public void Destroy()
        {
            foreach (var go in baked)
                Destroy(go);
            baked.Clear();
        }
    }
}
