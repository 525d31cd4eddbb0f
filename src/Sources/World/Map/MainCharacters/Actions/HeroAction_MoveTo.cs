/*
 * Moves the hero either to an IsoTransform target or to a fixed point, walking with animation or
 * jumping there immediately. Animated moves finish from the walk controller's callback and, on
 * success, can snap to a final position. Immediate moves finish inside start.
 */
using Sources.World.Map.Isometry;
using Sources.World.Map.Walking;
using UnityEngine;

namespace Sources.World.Map.MainCharacters.Actions
{
    public class HeroAction_MoveTo : IHeroAction
    {
        private readonly IsoTransform target;
        private readonly bool animated;
        private readonly WalkTargetAction action;
        private readonly Vector3 point;
        /// <summary>
        /// Used only by the animated point walk; set it after construction, since it defaults to 0.
        /// </summary>
        public float distanceToPoint;

        private Vector3 finalPosition;
        private bool adjustPositionInTheEnd;

        public HeroAction_MoveTo(IsoTransform target, WalkTargetAction how, bool animated)
        {
            this.target = target;
            this.action = how;
            this.animated = animated;
        }

        public HeroAction_MoveTo(Vector3 strict_point, WalkTargetAction how, bool animated)
        {
            this.point = strict_point;
            target = null;
            this.action = how;
            this.animated = animated;
        }

        /// <summary>
        /// Only the animated path applies this position, in onWalkEnd after a successful walk;
        /// immediate moves ignore it.
        /// </summary>
        public void setFinalPosition(Vector3 position)
        {
            adjustPositionInTheEnd = true;
            finalPosition = position;
        }

        void onWalkEnd(bool success)
        {
            if (success)
            {
                if (adjustPositionInTheEnd)
                {
                    targetHero.walkContorller.isoTr.Position = finalPosition;
                }

                finish(Result.Success);
            }
            else
            {
                finish(Result.Failed);
            }
        }

        protected override void onActionStart()
        {
            if (animated)
            {
                if (target != null)
                {
                    targetHero.walkContorller.walkTo(target, action, onWalkEnd);
                }
                else
                {
                    targetHero.walkContorller.walkStrictToPoint(point, distanceToPoint, action, onWalkEnd);
                }
            }
            else
            {
                if (target != null)
                {
                    // Immediate moves report Success without any walk callback.
                    targetHero.walkContorller.walkToImmediate(target, action);
                }
                else
                {
                    targetHero.walkContorller.isoTr.Position = point;
                }
                finish(Result.Success);
            }
        }

        protected override void onActionCancel()
        {
            if (animated)
            {
                // finish keeps only the first result, so if the walk controller reports the
                // stopped walk through onWalkEnd before this call returns, the action ends as
                // Failed rather than Canceled.
                targetHero.walkContorller.cancelCurrentWalking();
                finish(Result.Canceled);
            }
            else
            {
                // ничего не можем сделать
                finish(Result.Canceled);
            }
        }
    }
}
