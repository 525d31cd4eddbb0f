/*
 * Sale popup offering a coin pack. initContent runs from the open callback, before the base
 * initContent, and sets the title, countdown, coin amount, buy button, a pink price block and the
 * discount. A buy starts the payment through the parent scene's payment route, hides the popup,
 * and raises signalOnPurchaseEnd when the route reports back. showPopUp turns either a close or
 * that signal into one call of the caller's callback.
 */
using Sources.Economics.Sales;
using Sources.Economics.Sales.Info;
using Sources.Economics.Sales.UI;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using Sources.Platform.Analytics;
using Sources.PopUps.SaleWithBoostersPopUp;
using UnityEngine;

namespace Sources.PopUps.SaleWithCoinsPopUp
{
    public class SaleWithCoinsPopUp : PopUp
    {
        private Sale sale;

        public CandyLabel coinsLabel;
        public CandyButton priceButton;
        public SalePrice salePrice;
        public CandyLabel discountLabel;
        public BackwardTimer timer;

        private readonly SignalVoid signalOnPurchaseEnd = new SignalVoid();

        /// <summary>
        /// A null sale or sale info logs an error and returns before anything is set, including the
        /// title.
        /// </summary>
        private void initContent(Sale someSale)
        {
            if (someSale == null)
            {
                Debug.LogError("Sale is missing");
                return;
            }
            
            sale = someSale;

            ISaleInfo saleInfo = sale.info;

            if (saleInfo == null)
            {
                Debug.LogError("Sale info is missing");
                return;
            }
            
            title = saleInfo.getSaleTitle();

            if (timer != null)
            {
                timer.startTimer(sale.endTime);
            }
            else
            {
                Debug.LogError("Timer is missing");
            }

            Purchase purchase = PricelistManager.Instance.pricelist.getPaymentPurchaseById(saleInfo.getPurchaseId());

            // A missing pricelist entry or gift returns early, so the coin label, buy button,
            // price block and discount stay unset and the popup cannot start a purchase.
            if (purchase == null || purchase.gift == null)
            {
                Debug.LogError("Purchase is missing");
                return;
            }

            if (coinsLabel != null)
            {
                coinsLabel.text = NumbersFormat.formatLongNumber(purchase.gift.coins);
            }
            else
            {
                Debug.LogError("Coins label is missing");
            }

            if (priceButton != null)
            {
                priceButton.signalOnClick.AddListener(onBuyClick);
            }
            else
            {
                Debug.LogError("Price button is missing");
            }
            
            if (salePrice != null)
            {
                SaleWithBoostersPopUp.SalePrice.SalePriceParams salePriceParams =
                    new SaleWithBoostersPopUp.SalePrice.SalePriceParams
                    {
                        saleInfo = saleInfo,
                        state = SaleWithBoostersPopUp.SalePrice.BackgroundState.Pink
                    };
                
                salePrice.init(salePriceParams);
            }
            else
            {
                Debug.LogError("Sale price is null");
            }
            
            // A missing discount label is skipped without a log.
            if (discountLabel != null)
            {
                discountLabel.text = SaleManager.formatDiscount(saleInfo.getDiscount());
            }
        }

        public void onBuyClick() {
            // hide() sets hideStarted at once, so further clicks are ignored; the referer for this
            // popup is also StarterPackPopUp.
            if (!hideStarted)
            {
                ISaleInfo saleInfo = sale.info;
                PaymentRoute.Params args = new PaymentRoute.Params(RefererCategory.StarterPackPopUp, saleInfo.getSaleId());
                
                args.product = sale.info.getProduct();
                // Success logs the sale purchase; the end signal fires on failure as well.
                parentScene.paymentRoute.startPaymentRoute(args, delegate (bool success)
                {
                    if (success)
                    {
                        AnalyticsManager.Instance.logSalePurchase(saleInfo.getSaleId(), saleInfo.getPurchaseId());
                    }

                    signalOnPurchaseEnd.Invoke();
                });
                
                hide();
            }
        }

        /// <summary>
        /// Closing through hideInitiated raises signalOnClose, while buying hides with hide() and
        /// does not, so the callback gets one call for either outcome.
        /// </summary>
        public static void showPopUp(GameScene scene, Sale sale, CallbackVoid callback)
        {
            createPopUp(scene, sale, delegate (SaleWithCoinsPopUp popUp)
            {
                popUp.signalOnClose.AddListener(delegate
                {
                    callback();
                });

                popUp.signalOnPurchaseEnd.AddListener(delegate
                {
                    callback();
                });
            });
        }

        public static void createPopUp(GameScene parent, Sale sale, Callback<SaleWithCoinsPopUp> callback)
        {
            // initContent runs before callback, which is invoked without a null check.
            openPopUp<SaleWithCoinsPopUp>(parent, "SaleWithCoinsPopUp", delegate (SaleWithCoinsPopUp popUp)
            {
                popUp.initContent(sale);
                callback(popUp);
            });
        }
    }
}
