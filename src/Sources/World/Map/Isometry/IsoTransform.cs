/*
 * Places a map sprite on screen from its iso position and keeps a list of the enabled instances,
 * so callers can hit-test them against screen rectangles. The Position setter takes x and y from
 * Isometric.IsoToScreen and takes depth from a separate sorting point. hits reads screenBounds
 * exactly as updateCollider last computed it, so updateCollider has to run again after Position or
 * Size changes.
 */
using System;
using System.Collections.Generic;
using Sources.World.Map.Entities;
using Sources.World.Map.Viewer;
using UnityEngine;

namespace Sources.World.Map.Isometry
{
    public class IsoTransform : MonoBehaviour
    {
        public enum ColliderType
        {
            None,
            NoCollider
        }

        public enum AnimationType
        {
            Simplified,
            FullAnimation
        }

        /// <summary>
        /// Holds every enabled instance: OnEnable adds it and OnDisable removes it, so a disabled
        /// or destroyed object leaves the list.
        /// </summary>
        internal static readonly List<IsoTransform> all = new List<IsoTransform>();

        public Vector3 sortingAnchor;
        public float sortingConstant;
        public ColliderType colliderType;
        public SpriteRenderer sprite;
        [NonSerialized] public ClickAction clickActionCache;
        public Func<IsoTransform, bool> longClickHandler;
        public Func<IsoTransform, bool> touchStartHandler;
        public Func<IsoTransform, bool> touchEndHandler;

        private Vector3 _position;
        private Vector3 _size;
        private float _rotation;
        private UTweenable _tweenNode;
        internal Rect screenBounds;

        public Vector3 Position
        {
            get { return _position; }
            set
            {
                _position = value;
                Vector3 s = Isometric.IsoToScreen(value);
                // Depth comes from the anchor point plus the constant, not from the position
                // itself. With Position (2,0,3), sortingAnchor (1,0,1) and sortingConstant 0.5, x
                // and y come from (2,0,3) and z = (3+4)+0.5 = 7.5.
                s.z = Isometric.IsoToScreen(value + sortingAnchor).z + sortingConstant;
                transform.position = s;
            }
        }

        public Vector3 Size
        {
            get { return _size; }
            // Storing Size changes neither the transform nor screenBounds; call updateCollider
            // afterwards.
            set { _size = value; }
        }

        public float Rotation
        {
            get { return _rotation; }
            set
            {
                _rotation = value;
                transform.localRotation = Quaternion.AngleAxis(value, Vector3.up);
            }
        }

        public UTweenable tweenNode
        {
            get
            {
                // Created on first read. hasTweenNode only reports whether this getter has already
                // run, and it never creates the node.
                if (_tweenNode == null)
                    _tweenNode = NGUITools.AddMissingComponent<UTweenable>(gameObject);
                return _tweenNode;
            }
        }

        public bool hasTweenNode()
        {
            return _tweenNode != null;
        }

        // The screen rectangle of the iso box standing on Position (base centre) with Size.
        public void updateCollider()
        {
            // Projects the four base corners at plus or minus half of Size on x and z, takes their
            // screen extent, then raises the top by half of Size.y. For Position 0 and Size
            // (2,2,2) the corners give x from -1 to 1 and y from -0.5 to 0.5, so the rect is
            // (-1,-0.5,2,2).
            Vector3 h = new Vector3(_size.x * 0.5f, 0, _size.z * 0.5f);
            Vector3 a = Isometric.IsoToScreen(_position - h), b = Isometric.IsoToScreen(_position + h);
            Vector3 c = Isometric.IsoToScreen(_position + new Vector3(h.x, 0, -h.z));
            Vector3 d = Isometric.IsoToScreen(_position + new Vector3(-h.x, 0, h.z));
            float top = _size.y * 0.5f;
            float minX = Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x));
            float maxX = Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x));
            float minY = Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y));
            float maxY = Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y)) + top;
            screenBounds = new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        internal bool hits(Vector3 world, int layerMask)
        {
            // Only x and y of world are tested. The layer must be in layerMask and the object must
            // be active; ColliderType.None still counts as hittable.
            return colliderType != ColliderType.NoCollider && gameObject.activeInHierarchy
                && ((1 << gameObject.layer) & layerMask) != 0 && screenBounds.Contains(new Vector2(world.x, world.y));
        }

        private void OnEnable()
        {
            all.Add(this);
        }

        private void OnDisable()
        {
            all.Remove(this);
        }
    }
}
