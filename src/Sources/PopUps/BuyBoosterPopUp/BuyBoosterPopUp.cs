/*
 * Offers a single booster for coins. createPopUp stores the booster id through init. Start needs
 * that id to be set already; it looks up the title, description, icon and price and wires the
 * price button. A click passes the purchase's InnerProduct to signalBoosterClick and hides the
 * popup, leaving the actual buying to listeners.
 */
using Sources.Economics.Boosters;
using Sources.Economics.Transactions;
using UnityEngine;

namespace Sources.PopUps.BuyBoosterPopUp
{
    public class BuyBoosterPopUp : PopUp
    {
        public UI2DSprite boosterIcon;
        public CandyButton priceButton;
        public CandyLabel boosterDecription;
        
        [System.NonSerialized]
        [Header("BuyBoosterPopUp config")]
        public SignalInnerProduct signalBoosterClick = new SignalInnerProduct();

        private Booster _booster_id;
        private BoosterPurchase purchase;

        private void init(Booster booster_id)
        {
            _booster_id = booster_id;
        }
        
        private void Start()
        {
            BoosterInfo info = ProductId_Inner.getBoosterInfo(_booster_id);
            title = info.title;

            // The result of getBoosterPrice is read at two positions. Entry 0 supplies the
            // description, and entry 1 is the purchase used for the price, the icon and the click
            // payload. Any exception is logged together with the booster id and online status
            // rather than rethrown, and the popup stays open.
            try
            {
                var priceInfo = BoosterManager.Instance.getBoosterPrice(_booster_id);
                var description = priceInfo[0];

                boosterDecription.text = description.boosterInfo.description;

                purchase = priceInfo[1];

                priceButton.setCoinsQuantity(purchase.product.coinsPrice);
                
                boosterIcon.sprite2D = BoosterManager.Instance.getSpriteByBooster(purchase.boosterInfo.booster);

                priceButton.signalOnClick.AddListener(onButtonClick);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                Debug.LogException(new System.Exception("Open booster popup failed: " + _booster_id + ", online:" + ApiOnline.isOnline));
            }
        }

        private void onButtonClick()
        {
            InnerProduct product = purchase.product;

            // Ignores clicks once hiding has begun, so repeated taps during the close fire the
            // signal only once.
            if (hideStarted)
            {
                return;
            }

            signalBoosterClick.Invoke(product);

            hide();
        }
        
        public static void createPopUp(GameScene parent, Booster booster_id, Callback<BuyBoosterPopUp> callback)
        {
            PopUp.openPopUp<BuyBoosterPopUp>(parent, "BuyBoosterPopUp", delegate(BuyBoosterPopUp popup)
            {
                popup.init(booster_id);
                callback(popup);
            });
        }
    }
}
