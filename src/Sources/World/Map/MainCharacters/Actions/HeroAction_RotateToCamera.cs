/*
 * Turns the hero to face the camera through rotateToFaceCamera and succeeds as soon as that call
 * returns.
 */
namespace Sources.World.Map.MainCharacters.Actions
{
    public class HeroAction_RotateToCamera : IHeroAction
    {
        public HeroAction_RotateToCamera()
        {
            // nop
        }

        protected override void onActionStart()
        {
            targetHero.rotateToFaceCamera();
            finish(Result.Success);
        }

        protected override void onActionCancel()
        {
            finish(Result.Canceled);
        }
    }
}
