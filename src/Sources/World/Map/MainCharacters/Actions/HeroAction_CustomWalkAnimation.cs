/*
 * Configured through public fields, it attaches an optional prefab, plays a named animation and
 * can switch the hero into continuous walking, then succeeds at once without waiting on any of it.
 */
using UnityEngine;

namespace Sources.World.Map.MainCharacters.Actions
{
    public class HeroAction_CustomWalkAnimation : IHeroAction, Hero3D.IFriend
    {
        public string animationName;
        public float speed = -1;
        public GameObject objectPrefab;

        public bool planWalking;

        public HeroAction_CustomWalkAnimation()
        {
            // nop
        }

        protected override void onActionStart()
        {
            if (objectPrefab != null)
            {
                Hero3D.Friend.addObjectToHook(this, targetHero, objectPrefab);
            }

            Hero3D.Friend.playAnimation(this, targetHero, animationName, 0.1f);
            targetHero.resetActionsOnWalkStart = false;

            // The default speed of -1, or any value up to 0, leaves the hero's speed unchanged.
            if (speed > 0)
            {
                targetHero.setTemporarySpeed(speed);
            }

            if (planWalking)
            {
                targetHero.whenToWalk = WalkMode.WalkAllTheTime;
                targetHero.parent.heroesController.refreshHeroAction(targetHero);
            }

            finish(Result.Success);
        }

        protected override void onActionCancel()
        {
            targetHero.resetActions();
            finish(Result.Canceled);
        }
    }
}
