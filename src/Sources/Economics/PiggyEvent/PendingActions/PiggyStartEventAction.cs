/*
 * Pending action that starts a piggy bank event: it sends an empty parameter object and, when
 * applied to a player, stamps the start with the action time and clears the coin count and
 * finished flag.
 */
using Sources.Backend.PendingActions;

namespace Sources.Economics.PiggyEvent.PendingActions
{
    /// <summary>
    /// Старт PiggyBank-события
    /// </summary>
    public class PiggyStartEventAction : PendingAction
    {
        public PiggyStartEventAction() : base(PendingActionType.PiggyStartEvent)
        {

        }

        protected override JSONObject getActionParams()
        {
            var o = new JSONObject();
            return o;
        }

        public override void updatePlayer(Player player)
        {
            // The event start is taken from the action's own time, so the player's state matches
            // the moment the action was created.
            player.piggyStart = actionTime;
            player.piggyCoins = 0;
            player.piggyFinished = false;
        }
    }
}
