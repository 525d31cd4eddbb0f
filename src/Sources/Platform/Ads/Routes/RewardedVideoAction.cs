/*
 * A pending action that credits coins for a watched rewarded video: getActionParams stores the
 * amount under "coins", readActionParams reads it back, and updatePlayer adds it to the player.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Coins.PendingActions;

namespace Sources.Platform.Ads.Routes
{
    public class RewardedVideoAction : PendingAction
    {
        public int coins;

        public RewardedVideoAction() : base(PendingActionType.RewardedVideo) { }

        protected override JSONObject getActionParams()
        {
            JSONObject obj = new JSONObject();
            obj.set("coins", coins);
            return obj;
        }

        protected override void readActionParams(JSONObject obj)
        {
            coins = obj.getInt("coins");
        }

        public override void updatePlayer(Player player)
        {
            CoinsPendingActionUtils.addCoins(player, coins);
        }
    }
}
