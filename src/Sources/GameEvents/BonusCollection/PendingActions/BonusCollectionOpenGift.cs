/*
 * A pending action for opening an event gift. It stores the event id, the gift's number and the
 * gift contents. Applying it records the number on the player and passes the contents, with the
 * action time, to the transactions helper.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.PendingActions;
using Sources.GameEvents.BonusCollection.Entities;
using Sources.GameEvents.BonusCollection;

namespace Sources.GameEvents.BonusCollection.PendingActions
{
    public class BonusCollectionOpenGift : PendingAction
    {
        public int eventId;
        public int giftId;
        public BonusGift gift;

        public BonusCollectionOpenGift()
            : base(PendingActionType.BonusCollectionOpenGift)
        {
        }

        protected override JSONObject getActionParams()
        {
            JSONObject result = new JSONObject();
            result.set("eventId", eventId);
            result.set("giftId", giftId);
            // gift must be set before serializing; its JSON is nested under its own key and read
            // back from that key.
            result.set("gift", gift.toJSON());
            return result;
        }

        protected override void readActionParams(JSONObject obj)
        {
            eventId = obj.getInt("eventId");
            giftId = obj.getInt("giftId");
            gift = JSONObject.read<BonusGift>(obj.getObject("gift"));
        }

        public override void updatePlayer(Player player)
        {
            // Overwrites rather than adds, so gifts holds the number of the latest opened gift.
            player.bonusCollection.gifts = giftId;
            TransactionsPendingActionsUtils.addGift(player, gift, actionTime);
        }

        public override bool shouldBeRepeated()
        {
            return true;
        }
    }
}
