/*
 * Shows a limited-time sale offer. createPopUp opens the prefab and calls init with the Sale,
 * which reads its SaleInfo, fills prices, items, discount and countdown, then hooks up the close
 * and buy buttons; showPopUp adds a caller callback on top. Buying starts the scene's payment
 * route and hides the pop-up at once, and the route's completion later fires signalOnPurchaseEnd.
 */
using Sources.Economics.Sales;
using Sources.Economics.Sales.UI;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using UnityEngine;

public class SpecialSalePopUp : PopUp {
    public CandyLabel currentPriceLabel;


    public CandyLabel oldPriceLabel;
    public CandyButton buyButton;
    public CandyLabel discountPercentsLabel;
    public BackwardTimer backwardTimer;
    public SaleItemsView itemsView;

    private const string COINS_ICON = "coins-510";
    private const string UNLIM_LIVES_ICON = "unlim-lives";
    private SaleInfo saleInfo;

    /// <summary>
    /// Fired when the payment route reports back, whether or not the purchase succeeded.
    /// </summary>
    private readonly SignalVoid signalOnPurchaseEnd = new SignalVoid();
    
    private void init(Sale sale) {
        saleInfo = sale.info as SaleInfo;
        // Without a SaleInfo nothing is shown or wired, so the buttons get no listeners.
        if (saleInfo == null) {
            Debug.LogError("saleInfo is null");
            return;
        }

        initDesign(sale);
        initButtonListeners();
    }

    private void initDesign(Sale sale) {
        title = Translation._("Limited offer");

        itemsView.init(saleInfo.purchaseId, COINS_ICON, UNLIM_LIVES_ICON);
        var currentPrice = saleInfo.getPrice();
        if (currentPrice != null) {
            currentPriceLabel.text = currentPrice.ToString();
        }

        var oldPrice = ProductId.priceById(saleInfo.oldPriceId);
        if (oldPrice != null) {
            oldPriceLabel.text = oldPrice.ToString();
        }
        
        if (sale != null) {
            backwardTimer.startTimer(sale.endTime);
        } else {
            Debug.LogError("this.sale is null");
        }

        discountPercentsLabel.text = SaleManager.formatDiscount(saleInfo.discount);
    }
    
    private void initButtonListeners() {
        signalOnClose.AddListener(onCloseClick);
        buyButton.signalOnClick.AddListener(onBuyClick);
    }

    #region Buttons Handling

    public void onBuyClick() {
        // Once hiding has begun, further clicks are ignored so a second payment route is not
        // started.
        if (hideStarted) {
            return;
        }
        var param = new PaymentRoute.Params(RefererCategory.StarterPackPopUp, saleInfo.id);
        param.product = saleInfo.getProduct();

        parentScene.paymentRoute.startPaymentRoute(
            param, (bool success) => signalOnPurchaseEnd.Invoke());
        hide();
    }

    public void onCloseClick() {
        if (hideStarted) return;
        hide();
    }

    #endregion

    #region Static

    public static void showPopUp(GameScene scene, CallbackVoid callback, Sale sale) {
        createPopUp(scene, sale
            , (popUp) => {
                // The caller's callback is attached to both close and purchase end, so it runs on
                // either path.
                popUp.signalOnClose.AddListener(() => callback());
                popUp.signalOnPurchaseEnd.AddListener(() => callback());
            });
    }


    public static void createPopUp(GameScene parent, Sale sale, Callback<SpecialSalePopUp> callback) {
        openPopUp(parent, "SpecialSalePopUp", (SpecialSalePopUp popUp) => {
            // Content is filled before the caller's callback sees the pop-up.
            popUp.init(sale);
            callback(popUp);
        });
    }

    #endregion
}
