/*
 * Walks the hero back to its own graph point and succeeds or fails along with the walk; a hero
 * with no graph point fails immediately.
 */
using Sources.World.Map.Isometry;
using Sources.World.Map.Walking;
using UnityEngine;

namespace Sources.World.Map.MainCharacters.Actions
{
    public class HeroAction_ReturnToTrack : IHeroAction
    {
        public HeroAction_ReturnToTrack()
        {

        }

        protected override void onActionStart()
        {
            GraphPoint p = targetHero.walkContorller.getMyGraphPoint();
            if (p != null)
            {
                targetHero.walkContorller.walkToPoint(p, WalkTargetAction.Auto, onWalkEnd);
            }
            else
            {
                onWalkEnd(false);
            }
        }

        protected override void onActionCancel()
        {
            // Cancelling stops the walk; finish delivers only the first result, so a walk callback
            // that reaches finish first decides the outcome.
            targetHero.walkContorller.cancelCurrentWalking();
            finish(Result.Canceled);
        }

        void onWalkEnd(bool success)
        {
            if (success)
            {
                finish(Result.Success);
            }
            else
            {
                finish(Result.Failed);
            }
        }
    }
}
