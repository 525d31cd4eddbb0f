/*
 * Shows a weekend sale offer. createPopUp opens the prefab and calls init, which stores the sale's
 * SaleInfo and fills coin, jar and third-slot quantities, price, savings and countdown, then wires
 * close and buy. The third slot shows either unlimited-lives hours or a striped-booster count,
 * chosen by whether the sale grants unlimited lives. Buying starts the payment route and hides the
 * pop-up, and the route's result fires signalOnPurchaseEnd.
 */
using System.Collections.Generic;
using Sources.Economics.Sales;
using Sources.Economics.Sales.UI;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using UnityEngine;

public class WeekendSalePopUp : PopUp {
    #region Editor Variables

    [Header ("WeekendSalePopUp config")]
    public CandyButton buyButton;
    public CandyLabel labelSave, label1, label2, label3;
    public Transform booster3Icon, lifeIcon;
    public BackwardTimer backwardTimer;

    #endregion

    #region Fields

    private SaleInfo saleInfo;

    private readonly SignalVoid signalOnPurchaseEnd = new SignalVoid();
    
    #endregion

    #region Initialization
    
    private void initDesign(Sale sale) {
        title = Translation._("Weekend Sale");
        
        signalOnClose.AddListener (onCloseClick);
        buyButton.signalOnClick.AddListener(onBuyClick);

        label1.text = saleInfo.coinsQuantity.ToString();

        label2.text = SaleManager.getWeekendPurchaseJarQuantity(saleInfo.purchaseId);

        var ulives = SaleManager.getWeekendSaleULives(saleInfo.purchaseId);
        // Zero unlimited-lives hours means the pack gives striped boosters instead, so the booster
        // icon replaces the life icon.
        if (ulives == 0) // extra boosters
        {
            label3.text = SaleManager.getWeekendPurchaseStripedQuantity (saleInfo.purchaseId);

            lifeIcon.gameObject.gameObject.SetActive (false);
            booster3Icon.gameObject.gameObject.SetActive (true);
        } else // ulives
        {
            // With 24 hours returned the label reads "24 hours", translated.
            label3.text = SaleManager.getWeekendSaleULives(saleInfo.purchaseId) + " " + Translation._("hours");

            lifeIcon.gameObject.gameObject.SetActive (true);
            booster3Icon.gameObject.gameObject.SetActive (false);
        }

        //set price
        var price = saleInfo.getPrice();
        buyButton.buttonText = price.ToString();

        //save
        var percentage = SaleManager.getWeekendPurchaseSave(saleInfo.getProduct());
        // The saving is the price amount times the factor from getWeekendPurchaseSave, in the same
        // currency; for example an amount of 10 and a factor of 0.3 gives 3.
        var saveAmount = new InAppPrice(price.amount * percentage, price.currency);
        labelSave.text = Translation._("You save {count}", new Dictionary<string, string> {
            { "count", saveAmount.ToString() }
        });
        backwardTimer.startTimer(sale.endTime);
    }
    
    #endregion
    
    #region Button Callbacks

    private void onBuyClick() {
        if (hideStarted) {
            return;
        }

        // No sale id is passed here; the product alone identifies the purchase.
        var param = new PaymentRoute.Params(RefererCategory.WeekendSalePopUp, string.Empty);
        param.product = saleInfo.getProduct();

        parentScene.paymentRoute.startPaymentRoute(param
            , (bool success) => signalOnPurchaseEnd.Invoke());
        hide();
    }

    private void onCloseClick() {
        if (hideStarted) return;
        hide();
    }

    #endregion

    #region Static

    private void init(Sale sale) {
        // With a null sale nothing is filled or wired, so the buttons stay without listeners.
        if (sale != null) {
            saleInfo = sale.info as SaleInfo;
            initDesign(sale);
        } else {
            Debug.LogError("saleInfo is null");
            return;
        }
        
    }

    public static void showPopUp(GameScene scene, CallbackVoid callback, Sale sale) {
        createPopUp(scene, sale
            , (popUp) => {
                // The caller's callback is attached to both close and purchase end, so it runs on
                // either path.
                popUp.signalOnClose.AddListener(() => callback());
                popUp.signalOnPurchaseEnd.AddListener(() => callback());
            });
    }

    public static void createPopUp(GameScene parent, Sale sale, Callback<WeekendSalePopUp> callback) {
        PopUp.openPopUp(parent, "WeekendSalePopUp", (WeekendSalePopUp popUp) => {
            popUp.init(sale);
            callback(popUp);
        });
    }

    #endregion
}
