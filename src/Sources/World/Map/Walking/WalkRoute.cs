/*
 * Tracks one walk and picks the point to head for on each call of getNextTarget. The order is the
 * path's start point, then the vertices of trace.track from the last in the list to the first,
 * then trace.endPoint. keyPoints is a copy of the track that shrinks as vertices are reached, so
 * getRemainingVertices returns only vertices not yet passed. A point counts as reached within
 * 0.02, ignoring height. When the controller allows cutting corners and the character is outside
 * the camera rectangle, points that are also outside it are reached by teleporting.
 */
using System.Collections.Generic;
using Sources.World.Map.Isometry;
using UnityEngine;

namespace Sources.World.Map.Walking
{
    public class WalkRoute
    {
        public WalkTargetAction targetAction;
        public IsoTransform walkingTo;
        public GraphTrace trace;
        public bool startPointReached;
        public bool endPointReached;
        public List<GraphVertex> keyPoints;

        readonly Vector3 nextPoint;

        GraphVertex nextVertex;

        public WalkRoute(IsoTransform target, GraphTrace trace, WalkTargetAction last_action) {
            this.walkingTo = target;
            this.trace = trace;
            this.targetAction = last_action;
            // A copy, so removing reached vertices leaves trace.track unchanged.
            this.keyPoints = new List<GraphVertex>(trace.track);
            this.nextPoint = trace.startPoint.point;
        }

        public bool isFinished() {
            return endPointReached;
        }

        bool isPointReached(Vector3 a, Vector3 b) {
            a.y = 0;
            b.y = 0;
            return Vector3.Distance(a, b) < 0.02f;
        }

        public List<GraphVertex> getRemainingVertices() {
            return keyPoints;
        }

        public Vector3 getNextTarget(Vector3 current_pos, WalkController controller) {
            // This ends up true unless canCutCorners is set and the current position is outside
            // the camera rectangle. Teleports happen only when it is false.
            var shouldTeleport = true;
            if (controller.canCutCorners)
                shouldTeleport = controller.isVisibleIsoPoint(current_pos);
            if (!startPointReached) {
                if (!shouldTeleport && !controller.isVisibleIsoPoint(nextPoint)) {
                  controller.teleport(nextPoint);
                  current_pos = nextPoint;
                }
                if (isPointReached(nextPoint, current_pos)) {
                    startPointReached = true;
                    if(keyPoints.Count > 0)
                    {
                        nextVertex = keyPoints[keyPoints.Count-1];
                    }
                } else {
                    return nextPoint;
                }
            }
            if (keyPoints.Count > 0) {
                if (nextVertex != null) {
                    if (!shouldTeleport && !controller.isVisibleScreenPoint(nextVertex.screenPosition)) {
                        controller.teleport(nextVertex.position);
                        current_pos = nextVertex.position;
                    }

                    if (isPointReached(nextVertex.position, current_pos)) {
                        nextVertex.isOnActiveWalkingPath = false;
                        nextVertex = null;
                    }
                }
                // The reached vertex is always the last entry, so it is removed and the new last
                // entry becomes the next vertex.
                if (nextVertex == null && keyPoints.Count > 0) {
                    keyPoints.RemoveAt(keyPoints.Count - 1);
                    if (keyPoints.Count > 0) {
                        nextVertex = keyPoints[keyPoints.Count-1];
                    }
                }

                if (nextVertex != null) {
                    return nextVertex.position;
                }
            }

            if (!shouldTeleport && !controller.isVisibleScreenPoint(trace.endPoint.screenPoint)) {
                controller.teleport(trace.endPoint.point);
                current_pos = trace.endPoint.point;
            }

            // Setting this makes isFinished true, so the controller's next frame calls
            // finishWalking(true).
            if (isPointReached(trace.endPoint.point, current_pos)) {
                endPointReached = true;
            }

            return trace.endPoint.point;
        }
    }
}
