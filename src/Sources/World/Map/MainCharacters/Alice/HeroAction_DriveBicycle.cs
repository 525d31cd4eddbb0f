/*
 * Puts the hero on a bicycle. It attaches the bicycle prefab, plays the ride animation and lets a
 * HeroBicycle component set the riding speed. It can also switch the hero to continuous walking,
 * and it notifies the hero if it is an AliceHero3D. It succeeds at once, or fails before doing
 * anything else if no bicycle transform comes back.
 */
using UnityEngine;
using Sources.World.Map.MainCharacters.Actions;

namespace Sources.World.Map.MainCharacters.Alice
{
    public class HeroAction_DriveBicycle : IHeroAction, Hero3D.IFriend
    {
        private readonly string animationName;
        private readonly GameObject bicyclePrefab;
        private readonly bool planWalking;

        public HeroAction_DriveBicycle(string animationName, GameObject bicyclePrefab, bool planWalking)
        {
            this.animationName = animationName;
            this.bicyclePrefab = bicyclePrefab;
            this.planWalking = planWalking;
        }

        protected override void onActionStart()
        {
            Transform bicycle = Hero3D.Friend.addObjectToHook(this, targetHero, bicyclePrefab);
            if (bicycle == null)
            {
                finish(Result.Failed);
                return;
            }

            Hero3D.Friend.playAnimation(this, targetHero, animationName, 0.1f);
            HeroBicycle heroBicycle = bicycle.GetComponent<HeroBicycle>();
            if (heroBicycle != null)
            {
                heroBicycle.startRide(targetHero);
            }

            // Cleared whether or not walking is planned, and before the controller refresh below.
            targetHero.resetActionsOnWalkStart = false;
            if (planWalking)
            {
                targetHero.whenToWalk = WalkMode.WalkAllTheTime;
                targetHero.parent.heroesController.refreshHeroAction(targetHero);
            }

            // Heroes of other types skip this notification.
            var aliceHero = targetHero as AliceHero3D;
            if (aliceHero != null)
            {
                aliceHero.onBicycleRideStart();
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
