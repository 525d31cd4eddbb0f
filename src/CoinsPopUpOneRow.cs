/*
 * Fills one row of a coin shop list from a CoinsPurchase and reports clicks on its price button.
 * createRow sets up a plain coin offer with optional offer and unlimited-lives badges.
 * createPackRow sets up a bundle row with boosters, a name and an icon. Both store the purchase,
 * so onPriceButtonClick can send it back through signalCoinsClick to whoever listens on the row.
 */
using UnityEngine;
using Sources.Economics.Transactions;
using Sources.Economics.Coins;

public class CoinsPopUpOneRow : MonoBehaviour
{
   	public CandyLabel coinsQuantity;
	public CandyButton priceButton;
    public CandyLabel offerTitle;
    public Transform offerLabel;
    public Transform ulivesLabel;
    public CandyLabel ulivesTitle;
    [System.NonSerialized]
   	public SignalCoinsPuchase signalCoinsClick = new SignalCoinsPuchase();
    public Sources.PopUps.CoinsPacksPopUp.CoinsPacksBoosterPanel boosterPanel;
    public UI2DSprite coinsPackIcon;

	/// <summary>
	/// Set by createRow or createPackRow and null until then. A price click sends this value.
	/// </summary>
	private CoinsPurchase purchaseInfo;

	public void createRow(CoinsPurchase newPurchaseInfo)
	{
		purchaseInfo = newPurchaseInfo;

		coinsQuantity.text = NumbersFormat.formatLongNumber(newPurchaseInfo.quantity);
        if (offerTitle != null && offerLabel != null)
        {
            if (newPurchaseInfo.offer == CoinsPurchase.Offer.BestOffer)
            {
                offerTitle.text = Translation._("Best Value");
            }
            else if (newPurchaseInfo.offer == CoinsPurchase.Offer.MostPopular)
            {
                offerTitle.text = Translation._("Most Popular");
            }
            else
            {
                // When the offer is neither of the two kinds, the badge is hidden and its title is
                // left as it is.
                offerLabel.gameObject.SetActive(false);
            }
        }
        if(ulivesLabel != null)
        {
            if (newPurchaseInfo.ulives > 0 && ulivesTitle != null)
            {
                // ulives is multiplied by 1000 before formatting, so 3600 is passed as 3600000.
                // The badge is shown only when ulives is above zero and a title label exists.
                ulivesTitle.text = TimeFormatMS.formatTimeSingleComponent(newPurchaseInfo.ulives * 1000);
                ulivesLabel.gameObject.SetActive(true);
            }
            else
            {
                ulivesLabel.gameObject.SetActive(false);
            }
        }
		priceButton.buttonText = newPurchaseInfo.product.price.ToString();
        // Each call adds one more listener, so setting up the same row twice makes one click raise
        // signalCoinsClick twice.
        priceButton.signalOnClick.AddListener(onPriceButtonClick);
    }

    public void createPackRow(CoinsPurchase newPurchaseInfo)
    {
        purchaseInfo = newPurchaseInfo;

        coinsQuantity.text = NumbersFormat.formatLongNumber(purchaseInfo.quantity);

        // Without a booster panel or boosters, the row shows only the quantity. The price text,
        // click listener, name and icon stay unset.
        if(boosterPanel != null && purchaseInfo.boosters != null)
        {
            boosterPanel.init(purchaseInfo.boosters);
            priceButton.buttonText = newPurchaseInfo.product.price.ToString();
            priceButton.signalOnClick.AddListener(onPriceButtonClick);
            if (purchaseInfo.name != null && offerTitle != null)
            {
                offerTitle.text = purchaseInfo.name;
            }
            if (purchaseInfo.iconId != null && coinsPackIcon != null)
            {
                var newIcon = GlobalIconStorage.Instance.coinsStorage.getIcon(purchaseInfo.iconId);
                if(newIcon != null)
                {
                    coinsPackIcon.sprite2D = newIcon;
                }
            }
        }
    }

    private void onPriceButtonClick()
	{
		signalCoinsClick.Invoke(purchaseInfo);
	}
}
