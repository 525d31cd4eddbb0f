/*
 * Asks the walk controller to rotate the hero toward a vector and reports Success as soon as that
 * call returns, without waiting on any callback.
 */
using UnityEngine;

namespace Sources.World.Map.MainCharacters.Actions
{
    public class HeroAction_RotateTo : IHeroAction
    {
        private readonly Vector3 rotateTo;

        public HeroAction_RotateTo(Vector3 rotateTo)
        {
            this.rotateTo = rotateTo;
        }

        protected override void onActionStart()
        {
            targetHero.walkContorller.rotateTo(rotateTo);
            finish(Result.Success);
        }

        protected override void onActionCancel()
        {
            finish(Result.Canceled);
        }
    }
}
