/*
 * Moves a character along a walking graph and turns it to face a direction. Each walk request
 * finds the nearest graph points to the character and to the goal, asks graph.buildTrace for a
 * path for the current day, flags the path's vertices as on an active walk, and stores a WalkRoute
 * with a one-shot callback. Each frame, Update smooths the walk speed and passes it to the
 * animator, moves toward the point the route returns, and turns toward target_rotate_angle.
 * finishWalking ends a walk: it unflags the remaining vertices, applies the finish action on
 * success and fires the callback. setGraph must be called before any walk or graph query, because
 * graph is used without a null check.
 */
using System;
using System.Collections.Generic;
using Sources.World.Map.Entities;
using Sources.World.Map.Isometry;
using Sources.World.Map.MainCharacters;
using Sources.World.Tasks;
using UnityEngine;

namespace Sources.World.Map.Walking
{
    public class WalkController : MonoBehaviour
    {
        public IsoTransform isoTr;
        public Animator animator;
        [NonSerialized] public AudioSource audioSource;

        /// <summary>
        /// The route in progress. Null means idle, which is what isWalking reports.
        /// </summary>
        WalkRoute _walkingTo;
        /// <summary>
        /// Smoothed walk speed, used both as the animator's WalkSpeed and as a factor on each
        /// frame's step. Because of this, movement starts from near zero and eases in.
        /// </summary>
        float walk_speed;
        /// <summary>
        /// Target for walk_speed. It is 1 on every walking frame and 0 once a walk finishes.
        /// </summary>
        float target_walk_speed;

        /// <summary>
        /// SmoothDamp's velocity state. It must persist between frames for the smoothing to stay
        /// continuous.
        /// </summary>
        float walk_velocity;

        /// <summary>
        /// Heading in degrees that animateRotation turns toward. 0 is the +Z direction of
        /// InitialFaceDirection.
        /// </summary>
        float target_rotate_angle;

        /// <summary>
        /// Callback of the current walk. callWalkCallback invokes it at most once.
        /// </summary>
        CallbackSuccess walkCallback;

        /// <summary>
        /// When false, teleport does nothing, so WalkRoute's corner-cutting jumps are ignored and
        /// the character walks the whole way.
        /// </summary>
        [NonSerialized] public bool canTeleport = true;

        public TrackHeroType heroTrack;

        public float walkingSpeed = 1f;

        public IsoInput input;

        [NonSerialized] public SignalVoid signalOnWalkStart = new SignalVoid();

        /// <summary>
        /// Camera rectangle enlarged by 1.3 through changeRectSize. It is refreshed on each walking
        /// frame, before WalkRoute tests which points are visible.
        /// </summary>
        Rect lastCameraRect;

        Graph graph;

        /// <summary>
        /// A positive value overrides walkingSpeed. Zero or a negative value restores it, because
        /// getWalkingSpeed only uses values above 0.
        /// </summary>
        public void setTemporarySpeed(float newValue)
        {
            temporaryWalkingSpeed = newValue;
        }

        public float getWalkingSpeed()
        {
            if (temporaryWalkingSpeed > 0)
                return temporaryWalkingSpeed;
            return walkingSpeed;
        }

        /// <summary>
        /// The field is cleared before the call so the callback fires only once. It also lets the
        /// callback start a new walk whose callback is not wiped afterward.
        /// </summary>
        void callWalkCallback(bool success) {
            if (walkCallback != null) {
                var cc = walkCallback;
                walkCallback = null;
                cc(success);
            }
        }

        /// <summary>
        /// Stops the walk without a finish action. The pending callback receives false.
        /// </summary>
        public void cancelCurrentWalking() {
            finishWalking(false);
        }

        public GraphPoint getMyGraphPoint()
        {
            var point = graph.getNearestPoint(isoTr.Position, heroTrack, 5f);
            return point;
        }

        /// <summary>
        /// Goes to the graph point nearest the target's position. The target is kept so a
        /// FaceTarget action can turn toward it on arrival.
        /// </summary>
        public void walkTo(IsoTransform target, WalkTargetAction action, CallbackSuccess callback)
        {
            var worldPoint = target.Position;
            var p_to = graph.getNearestPoint(worldPoint, heroTrack, 5f);
            _walkToInner(target, action, p_to, callback);
        }

        public void walkTo(SerObject target, WalkTargetAction action, CallbackSuccess callback)
        {
            var worldPoint = target.position;
            var p_to = graph.getNearestPoint(worldPoint, heroTrack, 5f);
            _walkToInner(target.objectTransform, action, p_to, callback);
        }

        public GraphPoint getNearestPointCoordinates(SerObject target)
        {
            var worldPoint = target.position;
            return graph.getNearestPoint(worldPoint, heroTrack, 5f);    
        }

        /// <summary>
        /// Moves from the graph point toward the requested point, at the graph point's height, and
        /// stops distanceToPoint short of it. Example: a graph point at (0,0,0), point (3,5,4) and
        /// distance 2 give a flattened vector of length 5 and a result of (1.8,0,2.4). If the gap
        /// is under 0.02 or shorter than the distance, the graph point is returned unchanged. The
        /// result keeps the same a and b.
        /// </summary>
        GraphPoint getFinalPoint(GraphPoint graphPoint, Vector3 point, float distanceToPoint)
        {
            var hidingPoint = new Vector3(point.x, graphPoint.point.y, point.z);
            var a = graphPoint.point;
            var v = hidingPoint - a;
            var path = v.magnitude;
            if (path < 0.02f || path < distanceToPoint) return graphPoint;
            var diff = path - distanceToPoint;
            hidingPoint = a + v / path * diff;
            hidingPoint.y = graphPoint.point.y;
            return new GraphPoint(graphPoint.a, graphPoint.b, hidingPoint);
        }

        /// <summary>
        /// Reports false through the callback when no graph point is found near the requested
        /// point.
        /// </summary>
        public void walkStrictToPoint(Vector3 point, float distanceToPoint, WalkTargetAction action, CallbackSuccess callback)
        {
            var p_to = graph.getNearestPoint(point, heroTrack, 5f);
            if (p_to != null) {
                p_to = getFinalPoint(p_to, point, distanceToPoint);
                _walkToInner(null, action, p_to, callback);
            } else {
                callback.Invoke(false);
            }
        }

        /// <summary>
        /// Flags each vertex of a path as used by a walk in progress. releaseTrace clears the flag
        /// again.
        /// </summary>
        void markTraceAsActive(List<GraphVertex> trace) {
            foreach (var vertex in trace) {
                vertex.isOnActiveWalkingPath = true;
            }
        }

        void releaseTrace(List<GraphVertex> trace) {
            foreach (var vertex in trace) {
                vertex.isOnActiveWalkingPath = false;
            }
        }

        /// <summary>
        /// Any walk in progress is cancelled first, and its callback receives false. If the goal is
        /// already within MIN_DISTANCE, the character snaps there and success is reported at once,
        /// with no route and no signalOnWalkStart. Otherwise the path is built for the current day
        /// id, so the same request can route differently from day to day.
        /// </summary>
        void _walkToInner(IsoTransform target, WalkTargetAction action, GraphPoint p_to, CallbackSuccess callback) {
            finishWalking(false);

            var p_me = getMyGraphPoint();
            if (p_me == null || p_to == null) {
                Debug.LogWarning("No start or end points found");
                if (callback != null)
                    callback.Invoke(false);
                return;
            }
            var distance = Vector3.Distance(isoTr.Position, p_to.point);
            if (distance < MIN_DISTANCE) {
                _walkToImmediatePositionInner(target, p_to, action);
                if (callback != null)
                    callback.Invoke(true);
                return;
            }
            var day_id = TaskManager.Instance.getCurrentDayId();
            var trace = graph.buildTrace(p_me, p_to, day_id, heroTrack);

            // On success the callback is stored, not called. It fires later from finishWalking,
            // when the route ends or is cancelled.
            if (trace != null) {
                markTraceAsActive(trace.track);
                walkCallback = callback;
                _walkingTo = new WalkRoute(target, trace, action);
                signalOnWalkStart.Invoke();
            } else {
                if (callback != null)
                    callback.Invoke(false);
            }
        }

        public void walkToPoint(GraphPoint point, WalkTargetAction action, CallbackSuccess callback) {
            _walkToInner(null, action, point, callback);
        }

        /// <summary>
        /// Places the character at once with no callback and no signal, after cancelling any walk.
        /// </summary>
        public void walkToImmediate(IsoTransform target, WalkTargetAction action)
        {
            finishWalking(false);
            var worldPoint = target.Position;
            walkToImmediatePosition(target, worldPoint, action);
        }

        public void walkToImmediate(SerObject target, WalkTargetAction action)
        {
            finishWalking(false);
            var worldPoint = target.position;
            walkToImmediatePosition(target.objectTransform, worldPoint, action);
        }

        /// <summary>
        /// A vertex is wrapped as a graph point whose both ends are that vertex.
        /// </summary>
        public void walkToGraphVertexImmediate(GraphVertex vertex, WalkTargetAction action)
        {
            finishWalking(false);
            var p_from = new GraphPoint(vertex, vertex, vertex.position);
            _walkToImmediatePositionInner(null, p_from, action);
        }

        /// <summary>
        /// Unlike walkToImmediate, this does not cancel a walk in progress by itself. If no graph
        /// point is found, it logs a warning and leaves the character in place.
        /// </summary>
        public void walkToImmediatePosition(IsoTransform target, Vector3 to, WalkTargetAction action)
        {
            var p_to = graph.getNearestPoint(to, heroTrack, 5f);
            if (p_to == null) {
                Debug.LogWarning("No end point found");
                return;
            }
            _walkToImmediatePositionInner(target, p_to, action);
        }

        public void walkToGraphVertex(GraphVertex vertex, WalkTargetAction action, CallbackSuccess callback)
        {
            var p_from = new GraphPoint(vertex, vertex, vertex.position);
            _walkToInner(null, action, p_from, callback);
        }

        /// <summary>
        /// Walks a path that is already built, without a nearest-point search or a MIN_DISTANCE
        /// shortcut.
        /// </summary>
        public void walkUsingTrace(GraphTrace trace, WalkTargetAction action, CallbackSuccess callback) {
            finishWalking(false);
            if (trace != null) {
                markTraceAsActive(trace.track);
                walkCallback = callback;
                _walkingTo = new WalkRoute(null, trace, action);
                signalOnWalkStart.Invoke();
            } else {
                if (callback != null)
                    callback.Invoke(false);
            }
        }

        readonly Vector3 InitialFaceDirection = new Vector3(0, 0, 1);

        /// <summary>
        /// Places the character on the vertex and returns the vertex's screen position to the
        /// caller.
        /// </summary>
        public Vector3 appearAtThePosition(GraphVertex vertex, WalkTargetAction action) {
            walkToGraphVertexImmediate(vertex, action);
            return vertex.screenPosition;
        }

        void _walkToImmediatePositionInner(IsoTransform target, GraphPoint p_to, WalkTargetAction action) {
            this.isoTr.Position = p_to.point;
            performFinishAction(target, action);
        }

        /// <summary>
        /// Signed angle in degrees from v1 to v2 around axis n, in the range -180 to 180. Example:
        /// v1 (0,0,1), v2 (1,0,0) and n up give a cross product of (0,1,0), so Atan2(1,0) is 90.
        /// </summary>
        public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
        {
            return Mathf.Atan2(
                       Vector3.Dot(n, Vector3.Cross(v1, v2)),
                       Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
        }

        float isoAngle(Vector3 a, Vector3 b)
        {
            return AngleSigned(a, b, Vector3.up);
        }
        
        /// <summary>
        /// Only sets the target heading. animateRotation turns the character over the following
        /// frames.
        /// </summary>
        public void rotateTo(Vector3 point)
        {
            
            var pos = this.isoTr.Position;
            var pos2 = point;
            target_rotate_angle = isoAngle(InitialFaceDirection, pos2 - pos);
        }

        public void rotateTo(IsoTransform target)
        {
            if (this.isoTr == null || target == null)
            {
                return;
            }

            this.rotateTo(target.Position);
        }

        /// <summary>
        /// FaceTarget with a null target does nothing, because rotateTo guards against null.
        /// Actions not listed here leave the heading as it is.
        /// </summary>
        public void performFinishAction(IsoTransform target, WalkTargetAction action) {
            if (action == WalkTargetAction.RotateToCamera) {
                rotateToFaceCamera();
            } else {
                if (action == WalkTargetAction.FaceTarget) {
                    rotateTo(target);
                } else {
                    if (action == WalkTargetAction.Angle180) {
                        this.target_rotate_angle = 180f;
                    } else {
                        if (action == WalkTargetAction.Angle270) {
                            this.target_rotate_angle = 270;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets both the target and the current rotation, so no turning animation follows.
        /// </summary>
        public void rotateToAngleImmediately(float angle) {
            target_rotate_angle = angle;
            isoTr.Rotation = angle;
        }

        public void rotateToAngle(float angle) {
            target_rotate_angle = angle;
        }

        /// <summary>
        /// Only vertices not yet passed are unflagged here, since WalkRoute clears the flag of each
        /// vertex it reaches. _walkingTo is cleared before the callback, so the callback sees
        /// isWalking false and may start a new walk. target_walk_speed is reset after the callback,
        /// but a new walk sets it back to 1 on its first frame.
        /// </summary>
        void finishWalking(bool success) {
            if (_walkingTo != null) {
                releaseTrace(_walkingTo.getRemainingVertices());
                if (success)
                    performFinishAction(_walkingTo.walkingTo, _walkingTo.targetAction);
                _walkingTo = null;
                callWalkCallback(success);
                target_walk_speed = 0;
            }
        }

        public bool isWalking()
        {
            return _walkingTo != null;
        }

        void updateCameraRect()
        {
            var rect = this.input.getCameraSize();
            this.lastCameraRect = WorldHerosController.changeRectSize(rect, 1.3f);
        }

        /// <summary>
        /// Distance under which _walkToInner treats the goal as already reached.
        /// </summary>
        const float MIN_DISTANCE = 0.005f;

        float temporaryWalkingSpeed = -1;

        /// <summary>
        /// When true, WalkRoute may teleport between points while the character and the next point
        /// are both outside the camera rectangle.
        /// </summary>
        [NonSerialized] public bool canCutCorners = true;

        public bool isVisibleScreenPoint(Vector3 screen_point)
        {
            return this.lastCameraRect.Contains(screen_point);
        }

        public bool isVisibleIsoPoint(Vector3 iso_point)
        {
            return this.lastCameraRect.Contains(Isometric.IsoToScreen(iso_point));
        }

        /// <summary>
        /// The route is asked for its next point before moving. The position is read again
        /// afterward, because getNextTarget may have teleported the character. The step is
        /// getWalkingSpeed × deltaTime × walk_speed and is capped at the remaining distance, so the
        /// character lands on the target instead of overshooting. Example: 1 × 0.02 × 0.5 gives
        /// 0.01 per frame.
        /// </summary>
        void animateWalk()
        {
            if (_walkingTo.isFinished()) {
                finishWalking(true);
                return;
            }
            var me = this.isoTr.Position;
            updateCameraRect();
            var target = _walkingTo.getNextTarget(me, this);

            me = this.isoTr.Position;
            var movement = target - me;

            var distance = movement.magnitude;
            this.target_walk_speed = 1f;
            movement = movement.normalized;

            var face_direction = isoAngle(InitialFaceDirection, movement);

            target_rotate_angle = face_direction;

            movement *= getWalkingSpeed() * Time.deltaTime * walk_speed;
            if (movement.magnitude > distance) {
                this.isoTr.Position = target;
            } else {
                this.isoTr.Position = me + movement;
            }
        }

        public void teleport(Vector3 pos)
        {
            if (canTeleport) {
                isoTr.Position = pos;
            }
        }

        /// <summary>
        /// Turns at up to 500 degrees per second. MoveTowardsAngle takes the shorter way around.
        /// </summary>
        void animateRotation()
        {
            this.isoTr.Rotation = Mathf.MoveTowardsAngle(isoTr.Rotation, target_rotate_angle, Time.deltaTime*500);
        }

        /// <summary>
        /// Runs every frame, even when idle, so the speed and the WalkSpeed animation ease down to
        /// 0 after a walk ends.
        /// </summary>
        void updateWalkSpeed()
        {
            this.walk_speed = Mathf.SmoothDamp(walk_speed, target_walk_speed, ref walk_velocity, 0.2f);
            this.animator.SetFloat("WalkSpeed", walk_speed);
        }

        /// <summary>
        /// Speed is smoothed before the walk step that uses it, and rotation runs last so it uses
        /// the heading set in the same frame.
        /// </summary>
        void Update()
        {
            this.updateWalkSpeed();
            if (this._walkingTo != null) {
                this.animateWalk();
            }
            this.animateRotation();
        }

        public void setGraph(Graph newGraph)
        {
            this.graph = newGraph;
        }

        public void rotateToFaceCamera()
        {
            // A fixed heading of -135 degrees.
            target_rotate_angle = -45f - 90f;
        }

        public float getTargetRotation()
        {
            return target_rotate_angle;
        }

        /// <summary>
        /// Builds the same path a walk would use, but flags nothing and starts nothing. It returns
        /// null if either end or the path cannot be found.
        /// </summary>
        public List<GraphVertex> getSupposedTrace(GraphVertex to)
        {
            var p_me = getMyGraphPoint();
            if (p_me == null || to == null)
                return null;
            var p_to = graph.getNearestPoint(to.position, heroTrack, 5f);
            if (p_to == null)
                return null;
            var day_id = TaskManager.Instance.getCurrentDayId();
            var trace = graph.buildTrace(p_me, p_to, day_id, heroTrack);
            if (trace == null)
                return null;
            return trace.track;
        }

        /// <summary>
        /// animator must be assigned before Awake, since the AudioSource is added to the animator's
        /// object.
        /// </summary>
        void Awake()
        {
            audioSource = animator.gameObject.AddMissingComponent<AudioSource>();
        }
    }

}
