/*
 * Shows the contents of one event gift. init picks a size state from the gift number and fills the
 * item slots with the gift's boosters; for the Big state it also adds the coins and the
 * unlimited-lives time. show moves the widget and hide destroys it. A missing input, or more
 * boosters than slots, logs an error and stops filling at that point.
 */
using UnityEngine;
using System.Collections.Generic;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Boosters;
using Sources.Economics.Transactions;

namespace Sources.GameEvents.BonusCollection.UI
{
    public class BonusGiftInfoWidget : MonoBehaviour
    {
        [StateLayoutEnum]
        public enum GiftInfoTypeStates
        {
            /// <summary>
            /// Gift numbers 1 to 3 map directly onto these values.
            /// </summary>
            Small = 1,
            Medium = 2,
            Big = 3
        } 

        public StateLayout giftInfoTypeStateLayout;
        public List<PopUpPurchaseItem> items;
        public UIWidget widget;

        private GiftInfoTypeStates giftState;
        private Params _args;

        public void init(Params args)
        {
            _args = args;

            if (_args == null)
            {
                Debug.LogError("Args in BonusGiftInfoWidget is missing");
                return;
            }

            if (_args.bonusGift == null)
            {
                Debug.LogError("BonusGift in BonusGiftInfoWidget is missing");
                return;
            }
            
            // Устанавливаем состояние бонуса
            giftState = (GiftInfoTypeStates)_args.giftId;
            // The state is set before the booster checks, so the size still shows when filling
            // stops later.
            giftInfoTypeStateLayout.setState<GiftInfoTypeStates>(giftState);

            // Получаем бустеры и устанавливаем их
            Dictionary<Booster, int> giftBoosters = _args.bonusGift.boosters;

            if (giftBoosters == null || giftBoosters.Count == 0)
            {
                Debug.LogError("Boosters in giftBoosters are missing");
                return;
            }

            // Keys and values are copied in the dictionary's enumeration order, so index i pairs
            // each booster with its own count.
            List<Booster> boosters = new List<Booster>(giftBoosters.Keys);
            List<int> values = new List<int>(giftBoosters.Values);

            // Example: 3 boosters with only 2 slots logs an error and fills no slot.
            if (giftBoosters.Count > items.Count)
            {
                Debug.LogError("Items in BonusGiftInfoWidget is less than boosters");
                return;
            }

            for (int i = 0; i < giftBoosters.Count; i++)
            {
                items[i].init(new SaleItemsView.Item() {state = PopUpPurchaseItem.PurchaseModeState.Booster, quantity = values[i], boosterId = boosters[i]} );
            }

            // В случае если это большой бонус, то мы устанавливаем  coins и lives
            if (giftState == GiftInfoTypeStates.Big)
            {
                // Coins go in the first slot after the boosters and lives in the next one, and
                // each is skipped if that slot does not exist. Example: 2 boosters with 4 slots
                // puts coins in slot 2 and lives in slot 3.
                int itemCounter = giftBoosters.Count; 

                if (itemCounter < items.Count)
                {
                    items[itemCounter].init(new SaleItemsView.Item() {state = PopUpPurchaseItem.PurchaseModeState.Coins, quantity = _args.bonusGift.coins} );
                }

                itemCounter = giftBoosters.Count + 1;

                if ( itemCounter < items.Count)
                {
                    items[itemCounter].init(new SaleItemsView.Item() {state = PopUpPurchaseItem.PurchaseModeState.Lives, quantity = args.bonusGift.unlimitedLivesTime} );
                }
            }
        }

        public void show(Vector2 pos)
        {
            widget.transform.localPosition = pos;
        }

        public void hide()
        {
            // Hiding destroys the game object, so the widget cannot be shown again.
            Destroy(this.gameObject);
        }

        /// <summary>
        /// giftId selects the size state and bonusGift supplies the contents; init needs both.
        /// </summary>
        public class Params
        {
            public int giftId;
            public BonusGift bonusGift;
        }
    }
}
