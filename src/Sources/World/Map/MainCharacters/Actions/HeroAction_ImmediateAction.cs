/*
 * Runs a callback synchronously when started and then succeeds at once; cancelling only reports
 * Canceled.
 */
namespace Sources.World.Map.MainCharacters.Actions
{
    public class HeroAction_ImmediateAction : IHeroAction
    {
        private readonly CallbackVoid actionFn;

        public HeroAction_ImmediateAction(CallbackVoid actionFn)
        {
            this.actionFn = actionFn;
        }

        protected override void onActionStart()
        {
            actionFn();
            finish(Result.Success);
        }

        protected override void onActionCancel()
        {
            finish(Result.Canceled);
        }
    }
}
