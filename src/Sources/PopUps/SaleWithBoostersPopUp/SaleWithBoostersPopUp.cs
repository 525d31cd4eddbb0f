/*
 * Sale popup that serves three designs (starter pack, weekend, Halloween) from one scene.
 * createPopUp opens the scene, and the open callback runs the two-argument initContent. That
 * method sets the design state and fills the timers, discount labels and buy buttons of every
 * design, along with the price block, items view and coins, before the base initContent wires the
 * shared parts. A buy click starts a payment through the parent scene's payment route and hides
 * the popup; signalOnPurchaseEnd reports when the route answers.
 */
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Sales;
using Sources.Economics.Sales.Info;
using Sources.Economics.Sales.UI;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using Sources.Platform.Analytics;
using UnityEngine;

namespace Sources.PopUps.SaleWithBoostersPopUp
{
    public class SaleWithBoostersPopUp : PopUp
    {
        [StateLayoutEnum]
        public enum SaleTypeState
        {
            /// <summary>
            /// Numbering starts at 1, so Weekend is 2 and Halloween is 3.
            /// </summary>
            StarterPack = 1,
            Weekend,
            Halloween
        }

        public StateLayout saleTypeStateLayout;
        public SaleItemsView itemsView;
        public SalePrice salePrice;
        public CandyButton commonPriceButton;
        public CandyLabel coinsLabel;
        
        /// <summary>
        /// Referer sent with the payment; set in initContent from the sale type.
        /// </summary>
        private RefererCategory referal;

        [Header("StarterPackPopUp Design")]
        public BackwardTimer starterTimer;
        public SalePrice.BackgroundState starterPriceBackground;
        public CandyLabel starterDiscountLabel;

        [Header("WeekendSalePopUp Design")]
        public BackwardTimer weekendTimer;
        public SalePrice.BackgroundState weekendPriceBackground;
        public CandyLabel weekendDiscountLabel;

        [Header("HalloweenSalePopUp Design")]
        public BackwardTimer halloweenTimer;
        public SalePrice.BackgroundState halloweenPriceBackground;
        public CandyLabel halloweenDiscountLabel;
        public CandyButton halloweenPriceButton;
        public UILabel halloweenTitle;

        private Sale sale;

        /// <summary>
        /// Raised from the payment callback whatever the outcome; showPopUp listens to it.
        /// </summary>
        private readonly SignalVoid signalOnPurchaseEnd = new SignalVoid();

        /// <summary>
        /// Overloads the base initContent() and runs first, from the open callback inside Awake. A
        /// null sale or null sale info logs an error and returns before any setup, so no buttons
        /// are wired.
        /// </summary>
        private void initContent(Sale someSale, SaleTypeState saleType)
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
            
            if (saleTypeStateLayout != null)
            {
                saleTypeStateLayout.setState(saleType);
            }
            else
            {
                Debug.LogError("SaleTypeStateLayout is missing");
            }

            // The price background follows the sale type: Halloween and StarterPack use their own
            // fields, and any other type (Weekend) uses the weekend field.
            SalePrice.BackgroundState currentBackgroundState = weekendPriceBackground;
            string formattedDiscount = SaleManager.formatDiscount(saleInfo.getDiscount());
            
            if (saleType == SaleTypeState.Halloween)
            {
                currentBackgroundState = halloweenPriceBackground;
            }
            else if (saleType == SaleTypeState.StarterPack)
            {
                currentBackgroundState = starterPriceBackground;
            }
            else
            {
                currentBackgroundState = weekendPriceBackground;
            }

            // From here the timers, discount labels and buttons of all three designs are filled
            // whatever the sale type; the type only affects the layout state, the price background
            // and the referer.
            halloweenTitle.text = saleInfo.getSaleTitle();

            if (halloweenPriceButton != null)
            {
                halloweenPriceButton.signalOnClick.AddListener(onBuyClick);
            }
            else
            {
                Debug.LogError("Price button is missing");
            }

            if (halloweenTimer != null)
            {
                halloweenTimer.startTimer(sale.endTime);
            }
            else
            {
                Debug.LogError("Halloween timer is missing");
            }

            if (halloweenDiscountLabel != null)
            {
                halloweenDiscountLabel.text = formattedDiscount;
            }
            else
            {
                Debug.LogError("HalloweenSale discount label is missing");
            }
            
            // Both price buttons lead to onBuyClick, which ignores clicks once hiding has started.
            if (commonPriceButton != null)
            {
                commonPriceButton.signalOnClick.AddListener(onBuyClick);
            }
            else
            {
                Debug.LogError("Price button is missing");
            }
            
            // Overwritten after the price block, before any use.
            referal = RefererCategory.StarterPackPopUp;
            
            if (starterTimer != null)
            {
                starterTimer.startTimer(sale.endTime);
            }
            else
            {
                Debug.LogError("StarterPack timer is missing");
            }
            
            if (starterDiscountLabel != null)
            {
                starterDiscountLabel.text = formattedDiscount;
            }
            else
            {
                Debug.LogError("StarterPack discount label is missing");
            }
            
            if (salePrice != null)
            {
                SalePrice.SalePriceParams salePriceParams = new SalePrice.SalePriceParams
                {
                    state = currentBackgroundState,
                    saleInfo = saleInfo
                };
                
                salePrice.init(salePriceParams);
            }
            else
            {
                Debug.LogError("SalePrice is missing");
            }
            
            // Only StarterPack keeps its own referer; Weekend and Halloween both report
            // WeekendSalePopUp.
            referal = saleType == SaleTypeState.StarterPack ? RefererCategory.StarterPackPopUp : RefererCategory.WeekendSalePopUp;

            if (weekendTimer != null)
            {
                weekendTimer.startTimer(sale.endTime);
            }
            else
            {
                Debug.LogError("WeekendSale timer is missing");
            }
            
            if (weekendDiscountLabel != null)
            {
                weekendDiscountLabel.text = formattedDiscount;
            }
            else
            {
                Debug.LogError("WeekendSale discount label is missing");
            }

            // Sets the title through the base class setter, which writes it to the PopUpBackground
            // when one is assigned.
            title = saleInfo.getSaleTitle();

            if (itemsView != null)
            {
                itemsView.init(saleInfo.getPurchaseId());
            }
            else
            {
                Debug.LogError("ItemsView is missing");
            }

            // The coin amount comes from the pricelist entry matched by the sale's purchase id;
            // this is the last step, so a missing entry only logs.
            Purchase purchase = PricelistManager.Instance.pricelist.getPaymentPurchaseById(saleInfo.getPurchaseId());

            if (purchase != null && purchase.gift != null)
            {
                coinsLabel.text = NumbersFormat.formatLongNumber(purchase.gift.coins);
            }
            else
            {
                Debug.LogError("Purchase is missing");
            }
        }

        /// <summary>
        /// Runs at most once per popup, because hide() sets hideStarted synchronously and later
        /// clicks are ignored. It calls hide rather than hideInitiated, so signalOnClose is not
        /// raised on the buy path.
        /// </summary>
        public void onBuyClick() {
            if (!hideStarted)
            {
                ISaleInfo saleInfo = sale.info;
                PaymentRoute.Params args = new PaymentRoute.Params(referal, saleInfo.getSaleId());
                
                args.product = sale.info.getProduct();
                // On success the sale purchase is logged; signalOnPurchaseEnd fires whether or not
                // the payment succeeded.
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
        /// Calls callback when the popup is closed (signalOnClose) or when the payment route
        /// reports back (signalOnPurchaseEnd). Both paths set hideStarted and block each other, so
        /// in the code here only one of them fires for a popup.
        /// </summary>
        public static void showPopUp(GameScene scene, Sale sale, SaleTypeState saleType, CallbackVoid callback)
        {
            createPopUp(scene, sale, saleType, delegate (SaleWithBoostersPopUp popUp)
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

        public static void createPopUp(GameScene parent, Sale sale, SaleTypeState saleType, Callback<SaleWithBoostersPopUp> callback)
        {
            // initContent runs before callback, so the caller receives a configured popup;
            // callback must not be null here.
            openPopUp<SaleWithBoostersPopUp>(parent, "SaleWithBoostersPopUp", delegate (SaleWithBoostersPopUp popUp)
            {
                popUp.initContent(sale, saleType);

                callback(popUp);
            });
        }
    }
}
