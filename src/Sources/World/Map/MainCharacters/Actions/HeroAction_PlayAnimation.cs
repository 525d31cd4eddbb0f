/*
 * Plays a named animation on the hero with an optional blend time that defaults to 0, and succeeds
 * at once. The HeroAction helpers append it with a null name as their last step.
 */
using System;
using Sources.World.Map.Isometry;
using Sources.World.Map.Walking;
using UnityEngine;

namespace Sources.World.Map.MainCharacters.Actions
{
    public class HeroAction_PlayAnimation : IHeroAction, Hero3D.IFriend
    {
        private readonly String animationName;
        private readonly float transitionTime;

        public HeroAction_PlayAnimation(string animationName, float transitionTime = 0f)
        {
            this.animationName = animationName;
            this.transitionTime = transitionTime;
        }

        protected override void onActionStart()
        {
            // Passes itself as the first argument to reach Hero3D.Friend.
            Hero3D.Friend.playAnimation(this, targetHero, animationName, transitionTime);
            finish(Result.Success);
        }

        protected override void onActionCancel()
        {
            targetHero.resetActions();
            finish(Result.Canceled);
        }
    }
}
