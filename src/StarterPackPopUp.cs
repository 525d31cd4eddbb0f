/*
 * Shows a starter-pack offer built from a Sale. createPopUp opens the prefab and calls
 * initContent, which looks up the purchase's gift in the price list, fills three booster buttons
 * and the coin count, picks the coins-only or coins-plus-boosters layout from the sale mode, and
 * sets prices, discount and countdown. The buy button starts the scene's payment route and hides
 * the pop-up; the route's result fires signalOnPurchaseEnd, which showPopUp forwards to the caller
 * along with close.
 */
using System.Collections.Generic;
using Sources.Economics.Boosters;
using Sources.Economics.Boosters.UI;
using Sources.Economics.Sales;
using Sources.Economics.Sales.UI;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.Routes;
using UnityEngine;

public class StarterPackPopUp : PopUp {
    #region Editor Variables

    [Header ("StarterPackPopUp config")]
    public CandyButton buyButton;
    public CandyLabel labelPackTitle, labelPrice, labelSave, saleLabel;
    public BoosterButton booster1, booster2, booster3;
    /// <summary>
    /// Editor value used as the coin count when the price list has no matching purchase; otherwise
    /// it is overwritten from the gift.
    /// </summary>
    public int coinsQuantity;
    public BackwardTimer backwardTimer;

    public Transform modeCoinsBooster, modeCoins;

    #endregion

    #region Fields

    private Sale sale;

    private readonly SignalVoid signalOnPurchaseEnd = new SignalVoid();

    #endregion

    #region Init

    private void initContent(Sale saleInfo) {
        sale = saleInfo;
        var info = saleInfo.info as SaleInfo;
        title = info.title;

        signalOnClose.AddListener(onCloseClick);
        buyButton.signalOnClick.AddListener(onBuyClick);

        //boosters
        var purchase =
            PricelistManager.Instance.pricelist.getPaymentPurchaseById(info.purchaseId);

        var boostersList = new List<Booster>();
        var pricesList = new List<int>();
        // A missing purchase leaves both lists empty, so the boosters below keep their editor
        // settings.
        if (purchase != null) {
            boostersList = new List<Booster> (purchase.gift.boosters.Keys);
            pricesList = new List<int> (purchase.gift.boosters.Values);
            coinsQuantity = purchase.gift.coins;
        }

        // Boosters and quantities are paired by index, relying on Keys and Values enumerating the
        // same entries in the same order; any count other than three leaves all three buttons
        // untouched.
        if (boostersList != null && boostersList.Count == 3 && pricesList.Count == 3) {
            booster1.quantity = pricesList [0];
            booster1.booster = boostersList [0];
            booster2.quantity = pricesList [1];
            booster2.booster = boostersList [1];
            booster3.quantity = pricesList [2];
            booster3.booster = boostersList [2];
        }

        if (info.mode == SaleInfo.Mode.Coins3Boosters) {
            modeCoins.gameObject.SetActive(false);
            modeCoinsBooster.gameObject.SetActive(true);
            // With 500 coins this reads "500 coins + Boosters", using the translated words.
            labelPackTitle.text = coinsQuantity + " " + Translation._("coins") + " + " + Translation._("Boosters");
        } else {
            modeCoins.gameObject.SetActive(true);
            modeCoinsBooster.gameObject.SetActive(false);
            labelPackTitle.text = coinsQuantity + " " + Translation._("coins");
        }

        labelPrice.text = Translation._("only:") + " " + info.getPrice().ToString();
        var oldPrice = ProductId.priceById(info.oldPriceId);
        if (oldPrice != null) {
            labelSave.text = oldPrice.ToString();
        }

        saleLabel.text = SaleManager.formatDiscount(info.discount);

        backwardTimer.startTimer(saleInfo.endTime);
    }

    #endregion

    #region Buttons Handling

    public void onBuyClick() {
        // Ignores clicks after hiding has begun.
        if (hideStarted) {
            return;
        }
        var param = new PaymentRoute.Params(RefererCategory.StarterPackPopUp, sale.info.getSaleId());
        param.product = sale.info.getProduct();

        parentScene.paymentRoute.startPaymentRoute(param
            , (bool success) => signalOnPurchaseEnd.Invoke());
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
                popUp.signalOnClose.AddListener(() => callback());
                popUp.signalOnPurchaseEnd.AddListener(() => callback());
            });
    }


    public static void createPopUp(GameScene parent, Sale sale
        , Callback<StarterPackPopUp> callback) {
        openPopUp(parent, "StarterPackPopUp", (StarterPackPopUp popUp) => {
            popUp.initContent(sale);
            callback(popUp);
        });
    }

    #endregion
}
