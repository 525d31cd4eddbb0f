/*
 * A pending action that records a daily bonus reward. It stores the gift as JSON under "gift" and
 * reads it back under the same key. When applied to a player, it adds the gift at the action's
 * time and clears the player's daily-bonus flag.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.PendingActions;

namespace Sources.Economics.DailyBonus.PendingActions
{
    public class DailyBonusRewardAction : PendingAction
    {
        #region Type
        
        public DailyBonusRewardAction() : base(PendingActionType.DailyBonusReward)
        {
            
        }
        
        #endregion

        #region Fields
        
        public BonusGift gift;
        
        #endregion

        #region Action params
        
        protected override JSONObject getActionParams()
        {
            var obj = new JSONObject();
            // gift must be set before the action is serialized, and the key must match the one
            // used in readActionParams.
            obj.set("gift", gift.toJSON());
            return obj;
        }

        protected override void readActionParams(JSONObject obj)
        {
            gift = JSONObject.read<BonusGift>(obj.getObject("gift"));
        }
        
        #endregion

        #region Player affection

        public override void updatePlayer(Player player)
        {
            TransactionsPendingActionsUtils.addGift(player, gift, actionTime);
            player.isDailyBonus = false;
        }
        
        #endregion
    }
}
