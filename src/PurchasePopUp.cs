/*
 * Shows the result of a purchase. For a successful coin purchase, it also plays coins flying into
 * a counter before closing. createPopUp opens the prefab, init fills in the title, icon, texts and
 * continue handler, and then the popup goes to the callback. The first continue click on a coin
 * success starts the animation. Each progress event from CoinsFlyAnimation adds coins back to the
 * counter in steps, and the final one closes the popup after a short pause. Every other case, and
 * a second click during the animation, closes at once through onClose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sources.Economics.Transactions;
using System;
using Sources.Economics.Coins.UI;

public class PurchasePopUp : PopUp
{
    public enum Status
    {
        Success, Fail
    }

    public class Params
    {
        public Status status;
        public PaymentConfirmationInfo info;
    }

    [NonSerialized]
    [Header("PurchasePopUp config")]
    public SignalVoid signalContinueClick = new SignalVoid();

    public GGButton continueButton;

    /// <summary>
    /// Indexed by the numeric value of PaymentConfirmationInfo.Icon, so it needs one sprite per
    /// value, in enum order.
    /// </summary>
    public List<Sprite> purchaseIconSprites = new List<Sprite>();
    public UI2DSprite purchaseIcon;
    public CandyLabel purchaseLabel;

    /// <summary>
    /// Index 0 is the success icon and index 1 the failure icon.
    /// </summary>
    public List<Sprite> purchaseStatusAllIcons = new List<Sprite>();
    public UI2DSprite purchaseStatusIcon;
    public CandyLabel purchaseStatusLabel;

    public GameObject guiCoins;
    public UI2DSprite guiCoinsSprite;
    public CoinsQuantityAutoupdate coinsQuantity;
    public CoinsFlyAnimation coinsFlyAnimation;
    public UIPanel animationZone;

    private Params currentParams;
    /// <summary>
    /// Coins still to be added during the animation. It starts at the purchased quantity and drops
    /// with each step.
    /// </summary>
    private int scoreToAddDuringAnimation;
    /// <summary>
    /// Set once the animation starts, so the next continue click closes the popup instead of
    /// starting it again.
    /// </summary>
    private bool animationStarted;

	// Use this for initialization
	void Start ()
    {
        animationZone.depth = myDepth + 1;
        // The counter stays hidden until the animation starts.
        guiCoins.gameObject.SetActive(false);
	}

    private void launchCoinsFlyAnimation()
    {
        guiCoins.gameObject.SetActive(true);

        animationStarted = true;
        scoreToAddDuringAnimation = currentParams.info.quantity;
        coinsQuantity.enableAnimationMode();
        // Removes the purchased amount from the displayed count so the flying coins can add it
        // back. With 1000 coins, the counter first drops by 1000.
        coinsQuantity.substractCount(scoreToAddDuringAnimation);

        coinsFlyAnimation.init(new CoinsFlyAnimation.Params()
        {
            depth = 100,
            startSize = 89,
            endSize = guiCoinsSprite.height,
            maxPos = new Vector2(-450, 100)
        });
        coinsFlyAnimation.signalOnPartOfCoinsFinishedFlying.AddListener(onPartOfCoinsFinishedFlying);
        coinsFlyAnimation.fly();
    }

    /// <summary>
    /// Receives the progress reached so far; only 100 marks the final batch.
    /// </summary>
    private void onPartOfCoinsFinishedFlying(int progressPercents)
    {
        StartCoroutine(addCoins(progressPercents));
    }

    /// <summary>
    /// Each event makes two steps, each adding a tenth of what remains. With 1000 left, one event
    /// adds 100 and then 90, leaving 810. On the event at 100, the second step adds the whole
    /// remainder, so the counter ends exactly on the purchased amount.
    /// </summary>
    private IEnumerator addCoins(int progressPercents)
    {
        yield return new WaitForSeconds(0.01f);
        addCoinsOneTime(false);

        yield return new WaitForSeconds(0.01f);
        bool isLastCoin = progressPercents == 100;
        addCoinsOneTime(isLastCoin);
    }

    private void addCoinsOneTime(bool isLastCoin)
    {
        int added = 0;
        if (isLastCoin)
        {
            added = scoreToAddDuringAnimation;
        }
        else
        {
            // This is integer division, so once fewer than 10 coins remain a step adds 0 and the
            // rest waits for the final step.
            added = scoreToAddDuringAnimation / 10;
        }
        scoreToAddDuringAnimation -= added;
        coinsQuantity.addCount(added);
        if (isLastCoin)
        {
            StartCoroutine(onLastCoinAdded());
        }
    }

    private IEnumerator onLastCoinAdded()
    {
        // A half-second pause lets the final count show before the popup closes.
        yield return new WaitForSeconds(0.5f);
        coinsQuantity.disableAnimationMode();
        onClose();
    }

    private void onClose()
    {
        // Listeners are told before hiding starts.
        signalContinueClick.Invoke();
        hide();
    }

	private void init(Params my_params)
    {
        if (my_params.status == Status.Success)
        {
            title = Translation._("Purchase success!");
        }
        else
        {
            title = Translation._("Purchase failed!");
        }

        currentParams = my_params;

        purchaseIcon.sprite2D = purchaseIconSprites[(int)my_params.info.icon];

        // Shown when the matching label key is null.
        string labelText = "+0";

        if (my_params.status == Status.Success)
        {
            if (my_params.info.successLabel != null)
            {
                // The label is a translation key with {added_count} filled in by the quantity.
                labelText = Translation._(my_params.info.successLabel, new Dictionary<string, string>()
                {
                    {"added_count", my_params.info.quantity.ToString()}
                });
            }
        }
        else
        {
            if (my_params.info.failLabel != null)
            {
                labelText = Translation._(my_params.info.failLabel, new Dictionary<string, string>()
                {
                    {"added_count", my_params.info.quantity.ToString()}
                });
            }
        }


        purchaseLabel.text = labelText;

        string purchaseStatus = string.Empty;
        int purchaseStatusIconIndex = 0;
        if (my_params.status == Status.Success)
        {
            purchaseStatus = Translation._("Purchase successfully complited!");
        }
        else
        {
            purchaseStatusIconIndex = 1;
            purchaseStatus = Translation._("Purchase failed!");
        }

        purchaseStatusLabel.text = purchaseStatus;
        purchaseStatusIcon.sprite2D = purchaseStatusAllIcons[purchaseStatusIconIndex];
        continueButton.signalOnClick.AddListener(onContinueButtonClick);

    }

    private void onContinueButtonClick()
    {
        if (currentParams.status == Status.Success && currentParams.info.icon == PaymentConfirmationInfo.Icon.Coins)
        {
            if (!animationStarted)
            {
                launchCoinsFlyAnimation();
            }
            else
            {
                onClose();
            }
        }
        else
        {
            onClose();
        }
    }

	public static void createPopUp(GameScene parent, Params my_params, PopUp.Callback<PurchasePopUp> callback)
	{
		PopUp.openPopUp<PurchasePopUp>(parent, "PurchasePopUp", (popup) =>
			{
                popup.init(my_params);
                // The callback is called without a null check, so callers must pass one.
                callback(popup);
			});
	}
}
