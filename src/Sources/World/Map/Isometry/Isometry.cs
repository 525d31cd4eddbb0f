// The map's isometry, written for this project's callers: iso <-> screen maths, the iso transform
// of map sprites and 3D heroes (position, size, sorting, click box, handlers), the shared tween
// manager and the map camera with its input (drag, press, long press, tap hit test, borders, zoom).
using System;
using System.Collections.Generic;
using Sources.World.Map.Entities;
using Sources.World.Map.Viewer;
using UnityEngine;

namespace Sources.World.Map.Isometry
{
    public static class Isometric
    {
        // A tile of 1 iso unit is 1 screen unit wide and 0.5 high; iso y is the height.
        public static Vector3 IsoToScreen(Vector3 iso)
        {
            return new Vector3((iso.x - iso.z) * 0.5f, (iso.x + iso.z) * 0.25f + iso.y * 0.5f, iso.x + iso.z);
        }

        // The inverse on the ground plane (iso y = 0).
        public static Vector3 ScreenToIso(Vector3 screen)
        {
            return new Vector3(screen.x + 2f * screen.y, 0f, 2f * screen.y - screen.x);
        }
    }

    public class IsoSorting : MonoBehaviour
    {
        private static IsoSorting _instance;
        public UTweenManager tween;

        public static IsoSorting Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("IsoSorting");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<IsoSorting>();
                    _instance.tween = go.AddComponent<UTweenManager>();
                }
                return _instance;
            }
        }
    }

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
                s.z = Isometric.IsoToScreen(value + sortingAnchor).z + sortingConstant;
                transform.position = s;
            }
        }

        public Vector3 Size
        {
            get { return _size; }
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

    public class IsoTransform3D : MonoBehaviour
    {
        private Vector3 _position;
        private float _rotation;

        public Vector3 Position
        {
            get { return _position; }
            set
            {
                _position = value;
                transform.position = Isometric.IsoToScreen(value);
            }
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
    }

    public class IsoInput : MonoBehaviour
    {
        public enum CameraBorder
        {
            Left,
            Top,
            Right,
            Bottom
        }

        private const float LONG_PRESS_TIME = 0.5f;
        private const float DRAG_THRESHOLD = 10f;
        private const float MOVE_SPEED = 6f;
        private const float MOVE_TIME = 0.5f;

        public static IsoInput currentInput;

        public Camera _camera;
        [NonSerialized] public bool ignoreDrag;
        [NonSerialized] public bool ignoreZoom;
        public Func<IsoTransform, bool> tutorialAllowClick;
        [NonSerialized] public SignalVoid signalUnhadledClick = new SignalVoid();

        private List<SerCameraBorderInfo> borders = new List<SerCameraBorderInfo>();
        private Rect allowed;
        private bool hasBorders;
        private float baseSize;
        private float savedZoom = -1;
        private IsoTransform following;

        private Vector3 moveFrom, moveTo;
        private float moveTime = -1;
        private CallbackVoid moveCallback;

        private IsoTransform pressed;
        private Vector3 pressPoint, lastPoint;
        private float pressTime;
        private bool dragging, longPressed, isPressing;

        private void Awake()
        {
            currentInput = this;
            if (_camera.orthographicSize <= 0)
                _camera.orthographicSize = 5f;
            baseSize = _camera.orthographicSize;
        }

        private void OnDestroy()
        {
            if (currentInput == this)
                currentInput = null;
        }

        public Vector3 getCameraPosition()
        {
            return _camera.transform.position;
        }

        public float getCameraZoom()
        {
            return _camera.orthographicSize / baseSize;
        }

        public Rect getCameraSize()
        {
            float h = _camera.orthographicSize * 2f;
            float w = h * Screen.width / Screen.height;
            Vector3 p = getCameraPosition();
            return new Rect(p.x - w * 0.5f, p.y - h * 0.5f, w, h);
        }

        public void setTemporaryZoomLevel(float zoomLevel)
        {
            if (savedZoom < 0)
                savedZoom = getCameraZoom();
            _camera.orthographicSize = baseSize * zoomLevel;
        }

        public void removeTemporaryZoomLevel()
        {
            if (savedZoom >= 0)
            {
                _camera.orthographicSize = baseSize * savedZoom;
                savedZoom = -1;
            }
        }

        private Vector3 clamp(Vector3 p)
        {
            if (hasBorders)
            {
                p.x = Mathf.Clamp(p.x, allowed.xMin, Mathf.Max(allowed.xMin, allowed.xMax));
                p.y = Mathf.Clamp(p.y, allowed.yMin, Mathf.Max(allowed.yMin, allowed.yMax));
            }
            return p;
        }

        private void placeCamera(Vector3 p)
        {
            p = clamp(p);
            p.z = _camera.transform.position.z;
            _camera.transform.position = p;
        }

        public void setCameraPosition(Vector3 position, bool animated, CallbackVoid callback = null)
        {
            following = null;
            if (!animated)
            {
                moveTime = -1;
                placeCamera(position);
                if (callback != null)
                    callback();
                return;
            }
            moveFrom = getCameraPosition();
            moveTo = clamp(position);
            moveTime = 0;
            moveCallback = callback;
        }

        public void centerCameraOn(IsoTransform target)
        {
            setCameraPosition(Isometric.IsoToScreen(target.Position), true);
        }

        public void followTransform(IsoTransform target)
        {
            following = target;
        }

        public void moveCameraInDirection(Vector2 direction)
        {
            placeCamera(getCameraPosition() + (Vector3)(direction * MOVE_SPEED * getCameraZoom() * Time.deltaTime));
        }

        public void setCameraBorders(List<SerCameraBorderInfo> newBorders)
        {
            borders = newBorders ?? new List<SerCameraBorderInfo>();
        }

        // Each side takes the border of the latest day reached.
        public void setDay(int day)
        {
            var chosen = new Dictionary<CameraBorder, SerCameraBorderInfo>();
            foreach (var b in borders)
            {
                SerCameraBorderInfo old;
                if (b.minDay <= day && (!chosen.TryGetValue(b.type, out old) || old.minDay <= b.minDay))
                    chosen[b.type] = b;
            }
            hasBorders = chosen.Count == 4;
            if (!hasBorders)
                return;
            float left = Isometric.IsoToScreen(chosen[CameraBorder.Left].position).x;
            float right = Isometric.IsoToScreen(chosen[CameraBorder.Right].position).x;
            float top = Isometric.IsoToScreen(chosen[CameraBorder.Top].position).y;
            float bottom = Isometric.IsoToScreen(chosen[CameraBorder.Bottom].position).y;
            allowed = Rect.MinMaxRect(left, bottom, right, top);
            placeCamera(getCameraPosition());
        }

        private IsoTransform hitTest(Vector3 screenPoint, int layerMask)
        {
            Vector3 world = _camera.ScreenToWorldPoint(screenPoint);
            IsoTransform best = null;
            foreach (var t in IsoTransform.all)
            {
                if (t.hits(world, layerMask) && (best == null || t.transform.position.z < best.transform.position.z))
                    best = t;
            }
            return best;
        }

        public T getObjectAtCoordinates<T>(Vector3 screenPoint, int layerMask) where T : Component
        {
            Vector3 world = _camera.ScreenToWorldPoint(screenPoint);
            T best = null;
            foreach (var t in IsoTransform.all)
            {
                if (!t.hits(world, layerMask))
                    continue;
                T c = t.GetComponent<T>();
                if (c != null && (best == null || t.transform.position.z < best.transform.position.z))
                    best = c;
            }
            return best;
        }

        public Vector2 convertMapToScreenCoordinates(IsoTransform target, Camera uiCamera, Transform localTo)
        {
            Vector3 screen = _camera.WorldToScreenPoint(target.transform.position);
            if (uiCamera == null)
                uiCamera = NGUITools.FindCameraForLayer(localTo.gameObject.layer);
            Vector3 world = uiCamera.ScreenToWorldPoint(screen);
            return localTo.InverseTransformPoint(world);
        }

        // A tap at a screen point: the front object under it reacts, else the tap is unhandled.
        public void processClick(Vector3 screenPoint)
        {
            IsoTransform hit = hitTest(screenPoint, ~0);
            if (hit != null && tutorialAllowClick != null && !tutorialAllowClick(hit))
                return;
            ClickAction action = hit != null ? hit.clickActionCache : null;
            if (action == null)
            {
                if (tutorialAllowClick == null)
                    signalUnhadledClick.Invoke();
                return;
            }
            if (action.onClick())
                signalUnhadledClick.Invoke();
        }

        private void Update()
        {
            if (moveTime >= 0)
            {
                moveTime += Time.deltaTime;
                float k = Mathf.Clamp01(moveTime / MOVE_TIME);
                placeCamera(Vector3.Lerp(moveFrom, moveTo, k * (2f - k)));
                if (k >= 1f)
                {
                    moveTime = -1;
                    CallbackVoid cb = moveCallback;
                    moveCallback = null;
                    if (cb != null)
                        cb();
                }
            }
            else if (following != null)
            {
                placeCamera(Isometric.IsoToScreen(following.Position));
            }
            handlePointer();
        }

        private void handlePointer()
        {
            Vector3 point = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                isPressing = true;
                pressPoint = lastPoint = point;
                pressTime = Time.time;
                dragging = longPressed = false;
                pressed = hitTest(point, ~0);
                if (pressed != null && pressed.touchStartHandler != null)
                    pressed.touchStartHandler(pressed);
            }
            else if (isPressing && Input.GetMouseButton(0))
            {
                if (!dragging && Vector3.Distance(point, pressPoint) > DRAG_THRESHOLD)
                {
                    dragging = true;
                    endTouch();
                }
                if (dragging && !ignoreDrag)
                {
                    following = null;
                    Vector3 delta = _camera.ScreenToWorldPoint(lastPoint) - _camera.ScreenToWorldPoint(point);
                    placeCamera(getCameraPosition() + delta);
                }
                else if (!dragging && !longPressed && pressed != null && Time.time - pressTime >= LONG_PRESS_TIME)
                {
                    longPressed = true;
                    if (pressed.longClickHandler != null)
                        pressed.longClickHandler(pressed);
                }
                lastPoint = point;
            }
            else if (isPressing && Input.GetMouseButtonUp(0))
            {
                isPressing = false;
                endTouch();
                if (!dragging && !longPressed)
                    processClick(point);
            }
        }

        private void endTouch()
        {
            if (pressed != null && pressed.touchEndHandler != null)
                pressed.touchEndHandler(pressed);
            pressed = null;
        }
    }
}
