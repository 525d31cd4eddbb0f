/*
 * Shows a prompt offering to buy the missing quantity of a barn product for coins. createPopUp
 * opens the prefab and runs init before handing the popup to the caller. The caller therefore
 * receives it with title, text, quantity, icon and price already filled in, and can subscribe to
 * signalOnBuyClick. A click on the buy button fires that signal and then hides the popup; nothing
 * in this class moves coins itself. When the static hookOnPopUpCreated is set, it is given each
 * instance as it starts.
 */
using System;
using Sources.Builder;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using Sources.World.Tasks;
using UnityEngine;

public class BuySomethingMPopUp : PopUp
{
    public class Params
    {
        public BarnProductPurchase productPurchase;
    }
    
    public CandyButton buyButton;
    public Transform productQuantityBackground;
    public CandyLabel productQuantityLabel;
    public CandyLabel mainLabel;
    public UI2DSprite productSprite;

    [NonSerialized]
    [Header("Config")]
    public SignalVoid signalOnBuyClick = new SignalVoid();

    void Start()
    {
        if (hookOnPopUpCreated != null)
        {
            hookOnPopUpCreated(this);
        }
    }

    private string getDefaultProductDescription()
    {
        return Translation._("You do not have enough product. Would you like to buy missing part?");
    }

    /// <summary>
    /// Tools and crops each get a hint on how to earn more; any other type falls through to the
    /// generic text.
    /// </summary>
    private string getProductDescription(BarnProduct product)
    {
        if (product.type == BarnTypes.TOOLS)
        {
            return Translation._("You do not have enough building tools. You can buy now or finish some orders to get more.");
        }
        else if (product.type == BarnTypes.CROP)
        {
            return Translation._("You do not have enough product. You can use fields to grow some or buy now.");
        }

        return getDefaultProductDescription();
    }

    private void init(Params myParams)
    {
        // A null result for an unknown product id switches to a generic title and text. Quantity,
        // icon and price below still come from the purchase itself.
        BarnProduct product = RulesManager.Instance.rules.getProductInfo(myParams.productPurchase.productId);
     
        if (product != null)
        {
            title = product.title;
            mainLabel.text = getProductDescription(product);
        }
        else
        {
            title = Translation._("Buy Product");
            mainLabel.text = getDefaultProductDescription();
        }

        productQuantityLabel.text = "x" + myParams.productPurchase.quantity;
        productSprite.sprite2D = BarnProduct.getIcon(myParams.productPurchase.productId);;
        
        buyButton.setCoinsQuantity(myParams.productPurchase.price);
        buyButton.signalOnClick.AddListener(onBuyButtonClick);
    }

    private void onBuyButtonClick()
    {
        signalOnBuyClick.Invoke();

        hide();
    }

    public static Callback<BuySomethingMPopUp> hookOnPopUpCreated = null;
    
    public static void createPopUp(GameScene parent, Params myParams, Callback<BuySomethingMPopUp> callback)
    {
        openPopUp<BuySomethingMPopUp>(parent, "BuySomethingMPopUp", delegate(BuySomethingMPopUp popup)
        {
            popup.init(myParams);
            callback(popup);
        });
    }
}
