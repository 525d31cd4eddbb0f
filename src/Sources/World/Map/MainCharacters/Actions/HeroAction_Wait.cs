/*
 * Succeeds after a delay scheduled through EachSecond.waitSeconds.
 */
namespace Sources.World.Map.MainCharacters.Actions
{
    public class HeroAction_Wait : IHeroAction
    {
        private readonly float seconds;

        public HeroAction_Wait(float seconds)
        {
            this.seconds = seconds;
        }

        protected override void onActionStart()
        {
            EachSecond.waitSeconds(seconds, delegate {
                finish(Result.Success);
            });
        }

        protected override void onActionCancel()
        {
            // After a cancel the callback is already cleared, so the delayed finish(Success)
            // reports nothing.
            targetHero.resetActions();
            finish(Result.Canceled);
        }
    }
}
