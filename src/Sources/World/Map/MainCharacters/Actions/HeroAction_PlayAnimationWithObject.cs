/*
 * Attaches a prefab to the hero's hook, then plays a named animation with an optional blend time,
 * and succeeds at once.
 */
using UnityEngine;

namespace Sources.World.Map.MainCharacters.Actions
{
    public class HeroAction_PlayAnimationWithObject : IHeroAction, Hero3D.IFriend
    {
        private readonly string animationName;
        private readonly GameObject objectPrefab;
        private readonly float transitionTime;

        public HeroAction_PlayAnimationWithObject(string animationName, GameObject objectPrefab, float transitionTime = 0f)
        {
            this.animationName = animationName;
            this.objectPrefab = objectPrefab;
            this.transitionTime = transitionTime;
        }

        protected override void onActionStart()
        {
            // Unlike HeroAction_DriveBicycle, the returned transform is not checked, so the
            // animation plays and the action succeeds whatever addObjectToHook returns.
            Hero3D.Friend.addObjectToHook(this, targetHero, objectPrefab);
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
