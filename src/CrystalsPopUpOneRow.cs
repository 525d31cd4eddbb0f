/// <summary>
/// Fills one store row from a CoinsPurchase: the formatted crystal amount, an optional offer badge,
/// an optional unlimited-lives label and the price on the button. createRow must run before the row
/// is clicked, because it stores the purchase and subscribes the price button. A click then passes
/// that stored purchase on through signalCoinsClick.
/// </summary>
public class CrystalsPopUpOneRow : UnityEngine.MonoBehaviour
{
    public CandyLabel crystalsQuantity;
    public CandyButton priceButton;
    public CandyLabel offerTitle;
    public UnityEngine.Transform offerLabel;
    public UnityEngine.Transform ulivesLabel;
    public CandyLabel ulivesTitle;
    Sources.Economics.Transactions.CoinsPurchase purchaseInfo;
    [System.NonSerialized]
    public readonly Sources.Economics.Transactions.SignalCoinsPuchase signalCoinsClick = new Sources.Economics.Transactions.SignalCoinsPuchase();
    public void createRow(Sources.Economics.Transactions.CoinsPurchase newPurchaseInfo)
    {
        purchaseInfo =  newPurchaseInfo;

        crystalsQuantity.text = NumbersFormat.formatLongNumber(newPurchaseInfo.quantity);

        if ( newPurchaseInfo.offer ==  Sources.Economics.Transactions.CoinsPurchase.Offer.BestOffer )
        {
            offerTitle.text = Translation._("Best Value");
        }
        else if ( newPurchaseInfo.offer == Sources.Economics.Transactions.CoinsPurchase.Offer.MostPopular )
        {
            offerTitle.text = Translation._("Most Popular");
        }
        else
        {
            // Any offer other than BestOffer or MostPopular hides the whole offer badge, so its
            // title text is never set.
            offerLabel.gameObject.SetActive(false);
        }

        if ( newPurchaseInfo.ulives > 0 )
        {
            // ulives is multiplied by 1000 before formatting, so 3600 is passed as 3600000.
            ulivesTitle.text = TimeFormatMS.formatTimeSingleComponent( newPurchaseInfo.ulives * 1000 );
            ulivesLabel.gameObject.SetActive(true);
        }
        else
        {
            ulivesLabel.gameObject.SetActive(false);
        }

        priceButton.buttonText = newPurchaseInfo.product.price.ToString();

        priceButton.signalOnClick.AddListener ( onPriceButtonClick );
    }

    void onPriceButtonClick()
    {
        signalCoinsClick.Invoke( purchaseInfo );
    }
}
