/*
 * Drives the orthographic map camera and the pointer. Each frame, Update advances an animated move
 * or follows a target, then handlePointer turns mouse button 0 into press, drag, long press or
 * click. Drags pan the camera, and clicks go through processClick to the front-most IsoTransform
 * under the point. Every camera placement passes through clamp, limited to the rectangle setDay
 * builds from the list given to setCameraBorders, so setDay must run after the borders are set.
 * Zoom is relative to the camera size at Awake.
 */
using System;
using System.Collections.Generic;
using Sources.World.Map.Entities;
using Sources.World.Map.Viewer;
using UnityEngine;

namespace Sources.World.Map.Isometry
{
    public class IsoInput : MonoBehaviour
    {
        public enum CameraBorder
        {
            Left,
            Top,
            Right,
            Bottom
        }

        /// <summary>
        /// Long press after half a second held, drag after 10 screen pixels, pan speed in world
        /// units per second at zoom 1, and animated moves last half a second.
        /// </summary>
        private const float LONG_PRESS_TIME = 0.5f;
        private const float DRAG_THRESHOLD = 10f;
        private const float MOVE_SPEED = 6f;
        private const float MOVE_TIME = 0.5f;

        public static IsoInput currentInput;

        public Camera _camera;
        [NonSerialized] public bool ignoreDrag;
        [NonSerialized] public bool ignoreZoom;
        /// <summary>
        /// When set, a tap on an object it rejects is dropped. Taps on nothing then raise no
        /// unhandled-click signal.
        /// </summary>
        public Func<IsoTransform, bool> tutorialAllowClick;
        [NonSerialized] public SignalVoid signalUnhadledClick = new SignalVoid();

        private List<SerCameraBorderInfo> borders = new List<SerCameraBorderInfo>();
        private Rect allowed;
        private bool hasBorders;
        private float baseSize;
        /// <summary>
        /// -1 means no temporary zoom is active.
        /// </summary>
        private float savedZoom = -1;
        private IsoTransform following;

        private Vector3 moveFrom, moveTo;
        /// <summary>
        /// -1 means no animated move is running.
        /// </summary>
        private float moveTime = -1;
        private CallbackVoid moveCallback;

        private IsoTransform pressed;
        private Vector3 pressPoint, lastPoint;
        private float pressTime;
        private bool dragging, longPressed, isPressing;

        private void Awake()
        {
            currentInput = this;
            // A non-positive size falls back to 5, so zoom ratios never divide by zero.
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
            // 1 at the Awake size. 2 means twice the map height is visible.
            return _camera.orthographicSize / baseSize;
        }

        public Rect getCameraSize()
        {
            // Width comes from height times the screen aspect. Example: size 5 on 1920x1080 gives
            // h 10 and w about 17.78, centred on the camera.
            float h = _camera.orthographicSize * 2f;
            float w = h * Screen.width / Screen.height;
            Vector3 p = getCameraPosition();
            return new Rect(p.x - w * 0.5f, p.y - h * 0.5f, w, h);
        }

        public void setTemporaryZoomLevel(float zoomLevel)
        {
            // Only the first call saves the zoom, so repeated temporary zooms still restore the
            // original level.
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
                // The Max guards an inverted range: if xMax is below xMin, the camera is pinned to
                // xMin.
                p.x = Mathf.Clamp(p.x, allowed.xMin, Mathf.Max(allowed.xMin, allowed.xMax));
                p.y = Mathf.Clamp(p.y, allowed.yMin, Mathf.Max(allowed.yMin, allowed.yMax));
            }
            return p;
        }

        private void placeCamera(Vector3 p)
        {
            p = clamp(p);
            // Keeps the camera's own depth.
            p.z = _camera.transform.position.z;
            _camera.transform.position = p;
        }

        public void setCameraPosition(Vector3 position, bool animated, CallbackVoid callback = null)
        {
            // Any explicit positioning stops following.
            following = null;
            if (!animated)
            {
                // Stops an animation in progress; its pending callback is then never called.
                moveTime = -1;
                placeCamera(position);
                if (callback != null)
                    callback();
                return;
            }
            moveFrom = getCameraPosition();
            // The target is clamped once, at the start of the move.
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
            // Scaled by zoom so the pan looks the same on screen at any zoom, and by frame time so
            // it is frame-rate independent.
            placeCamera(getCameraPosition() + (Vector3)(direction * MOVE_SPEED * getCameraZoom() * Time.deltaTime));
        }

        public void setCameraBorders(List<SerCameraBorderInfo> newBorders)
        {
            // A null list clears the borders. The change takes effect only at the next setDay.
            borders = newBorders ?? new List<SerCameraBorderInfo>();
        }

        // Each side takes the border of the latest day reached.
        public void setDay(int day)
        {
            var chosen = new Dictionary<CameraBorder, SerCameraBorderInfo>();
            foreach (var b in borders)
            {
                SerCameraBorderInfo old;
                // On equal minDay the later list entry wins. Example: Left borders with minDay 0
                // and 5 give minDay 0 on day 3 and minDay 5 on day 7.
                if (b.minDay <= day && (!chosen.TryGetValue(b.type, out old) || old.minDay <= b.minDay))
                    chosen[b.type] = b;
            }
            // If any side is missing, clamping is turned off entirely.
            hasBorders = chosen.Count == 4;
            if (!hasBorders)
                return;
            float left = Isometric.IsoToScreen(chosen[CameraBorder.Left].position).x;
            float right = Isometric.IsoToScreen(chosen[CameraBorder.Right].position).x;
            float top = Isometric.IsoToScreen(chosen[CameraBorder.Top].position).y;
            float bottom = Isometric.IsoToScreen(chosen[CameraBorder.Bottom].position).y;
            // MinMaxRect takes xmin, ymin, xmax, ymax, so bottom is the minimum y and top the
            // maximum.
            allowed = Rect.MinMaxRect(left, bottom, right, top);
            // Re-places the camera at once so the new borders apply immediately.
            placeCamera(getCameraPosition());
        }

        private IsoTransform hitTest(Vector3 screenPoint, int layerMask)
        {
            Vector3 world = _camera.ScreenToWorldPoint(screenPoint);
            IsoTransform best = null;
            foreach (var t in IsoTransform.all)
            {
                // The smallest z counts as front-most.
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
            // Maps map position to screen pixels, then to UI-camera world space, then to localTo's
            // local space. Without a UI camera, the one rendering localTo's layer is used.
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
            // An onClick result of true also raises the unhandled-click signal.
            if (action.onClick())
                signalUnhadledClick.Invoke();
        }

        private void Update()
        {
            if (moveTime >= 0)
            {
                moveTime += Time.deltaTime;
                // Ease-out curve k*(2-k). Example: half the time gives k 0.5 and 0.75 of the
                // distance.
                float k = Mathf.Clamp01(moveTime / MOVE_TIME);
                placeCamera(Vector3.Lerp(moveFrom, moveTo, k * (2f - k)));
                if (k >= 1f)
                {
                    moveTime = -1;
                    // Cleared before invoking, so a new move started inside the callback keeps its
                    // own callback.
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
                // The pressed object is fixed at press time and keeps its touch handlers until
                // endTouch.
                pressed = hitTest(point, ~0);
                if (pressed != null && pressed.touchStartHandler != null)
                    pressed.touchStartHandler(pressed);
            }
            else if (isPressing && Input.GetMouseButton(0))
            {
                // Past the threshold the press becomes a drag for the rest of the press, and the
                // pressed object's touch ends.
                if (!dragging && Vector3.Distance(point, pressPoint) > DRAG_THRESHOLD)
                {
                    dragging = true;
                    endTouch();
                }
                if (dragging && !ignoreDrag)
                {
                    following = null;
                    // World-space delta between the previous and current pointer, so the map point
                    // under the pointer stays under it.
                    Vector3 delta = _camera.ScreenToWorldPoint(lastPoint) - _camera.ScreenToWorldPoint(point);
                    placeCamera(getCameraPosition() + delta);
                }
                else if (!dragging && !longPressed && pressed != null && Time.time - pressTime >= LONG_PRESS_TIME)
                {
                    // Fires once per press, only before any drag and only when an object was
                    // pressed.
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
                // A release after a drag or a long press is not treated as a click.
                if (!dragging && !longPressed)
                    processClick(point);
            }
        }

        private void endTouch()
        {
            if (pressed != null && pressed.touchEndHandler != null)
                pressed.touchEndHandler(pressed);
            // Cleared so the end handler fires at most once per press, even when a drag is
            // followed by a release.
            pressed = null;
        }
    }
}
