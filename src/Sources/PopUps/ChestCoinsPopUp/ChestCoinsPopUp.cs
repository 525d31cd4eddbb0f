/*
 * Shows a coins reward with a message picked by Params.textType and an icon picked by
 * Params.iconType, then flies the coins into an on-screen counter when the player claims them.
 * init fills in the texts and stores the amount in scoreToAddDuringAnimation. The claim click
 * fires signalClaimClick and starts CoinsFlyAnimation. Each progress report from the animation
 * adds two slices of the remaining amount to the counter. The report at 100 percent adds whatever
 * is left, so the slices sum to the requested total. After the last slice the popup waits half a
 * second and closes itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sources.Economics.Coins.UI;
using UnityEngine;

namespace Sources.PopUps.ChestCoinsPopUp
{
    public class ChestCoinsPopUp : PopUp
    {
        public class Params
        {
            public ChestCoins_Text textType;
            public ChestCoins_Icon iconType;
            /// <summary>
            /// Amount used when the caller does not set one.
            /// </summary>
            public int coins_quantity = 1000;
        }
        
        public List<UnityEngine.Sprite> iconsList = new List<UnityEngine.Sprite>();
        
        public CandyButton claimButton;
        public CandyLabel coinsLabel;
        public UI2DSprite mainIcon;
        public CandyLabel mainText;
        public CandyLabel signitureText;

        public GameObject guiCoins;
        public UI2DSprite guiCoinsSprite;
        public CoinsQuantityAutoupdate coinsQuantity;
        public CoinsFlyAnimation coinsFlyAnimation;
        public UIPanel animationZone;

        /// <summary>
        /// Coins not yet moved into the counter. It counts down during the animation and is shown
        /// in coinsLabel after every slice.
        /// </summary>
        private int scoreToAddDuringAnimation;
        
        [NonSerialized]
        [Header("ChestCoinsPopUp config")]
        public SignalVoid signalClaimClick = new SignalVoid();

        private void Start()
        {
            // Keeps the panel for the flying coins one layer above the popup's own panel. The
            // counter stays hidden until the claim.
            animationZone.depth = (myDepth + 1);

            guiCoins.gameObject.SetActive(false);
        }
        
        private void init(Params my_params)
        {
            // Default title and an empty signature; the tractor and neighbour texts below replace
            // the title and add a signature.
            title = Translation._("Congratulations");
            
            signitureText.text = string.Empty;
            
            coinsLabel.text = my_params.coins_quantity.ToString();
            scoreToAddDuringAnimation = my_params.coins_quantity;
            
            claimButton.signalOnClick.AddListener(onClaimButtonClick);

            if (my_params.textType == ChestCoins_Text.Chest)
            {
                mainText.text = Translation._("Hi, my friend! You have just found a treasure! There are a lot of coins for you!");
            }
            else if (my_params.textType == ChestCoins_Text.Shipment)
            {
                mainText.text = Translation._("Hi, my friend. Thanks for your shipment. It is your reward.");
            }
            else if (my_params.textType == ChestCoins_Text.BicycleCup)
            {
                mainText.text = Translation._("Congratulation with the first place! You are the winner of bicycle competition. This is your reward:");
            }
            else if (my_params.textType == ChestCoins_Text.SellTractor)
            {
                mainText.text = Translation._("Thank you for your tractor. I use it with great pleasure and the tractor already saved me a lot of time. The new farming season will be profitable now.");
                title = Translation._("Dear previous owner,");
                signitureText.text = Translation._("The new tractor owner, Farmer Mark.");
            }
            else if (my_params.textType == ChestCoins_Text.NeighbourPresent)
            {
                mainText.text = Translation._("It will help us in our florist business. If you will need some flowers bushes, you will be always welcome in your garden.");
                title = Translation._("Thanks for the present,");
                signitureText.text = Translation._("Your neighbour, Fred.");
            }
            else if (my_params.textType == ChestCoins_Text.NeighbourReward)
            {
                mainText.text = Translation._("It helped us to open our own cafe. We are sending you the first proceeds to say thanks!");
                title = Translation._("Thanks for the truck,");
                signitureText.text = Translation._("Your neighbours, Miguel and Emily.");
            }
            else
            {
                // Any unlisted text type falls back to the chest message.
                mainText.text = Translation._("Hi, my friend! You have just found a treasure! There are a lot of coins for you!");
            }

            // An icon type past the end of iconsList falls back to the first sprite.
            int index = (int)my_params.iconType;
            if (index >= iconsList.Count)
            {
                index = 0;
            }

            mainIcon.sprite2D = iconsList[index];
        }

        private void launchCoinsFlyAnimation()
        {
            // Hiding the claim button prevents a second claim while this animation runs.
            claimButton.gameObject.SetActive(false);
            guiCoins.gameObject.SetActive(true);
            coinsQuantity.enableAnimationMode();

            CoinsFlyAnimation.Params coinsAnimationParams = new CoinsFlyAnimation.Params() { depth = 100, 
                startSize = 89, endSize = guiCoinsSprite.height, maxPos = new Vector2(-450, 100) };
            
            coinsFlyAnimation.init(coinsAnimationParams);

            coinsFlyAnimation.signalOnPartOfCoinsFinishedFlying.AddListener(onPartOfCoinsFinishedFlying);
            coinsFlyAnimation.fly();
        }

        private void onPartOfCoinsFinishedFlying(int progressPercents)
        {
            StartCoroutine(addCoins(progressPercents));
        }

        /// <summary>
        /// Runs once per progress report and adds two slices a short delay apart. Each non-final
        /// slice is a tenth of what remains; only the 100 percent report turns the second slice
        /// into the whole remainder. Example with 1000: a first report adds 100 then 90, leaving
        /// 810; if a report at 100 came next, it would add 81 then 729.
        /// </summary>
        private IEnumerator addCoins(int progressPercents)
        {
            yield return new WaitForSeconds(0.01f);

            addCoinsOneTime(false);
            yield return new WaitForSeconds(0.01f);

            bool isLastCoin = (progressPercents == 100);
            addCoinsOneTime(isLastCoin);
        }

        private void addCoinsOneTime(bool isLastCoin)
        {
            // This is integer division, so once fewer than 10 coins remain a non-final slice adds
            // 0 and only the last slice moves them.
            int coinsAmount;
            if (isLastCoin)
            {
                coinsAmount = scoreToAddDuringAnimation;
            }
            else
            {
                coinsAmount = scoreToAddDuringAnimation / 10;
            }

            scoreToAddDuringAnimation -= coinsAmount;
            coinsQuantity.addCount(coinsAmount);

            // The label shows the amount still to fly, so it counts down while the counter counts
            // up.
            updatePiggyCoins(scoreToAddDuringAnimation);

            if (isLastCoin)
            {
                StartCoroutine(onLastCoinAdded());
            }
        }

        private void updatePiggyCoins(int coinsAmount)
        {
            coinsLabel.text = NumbersFormat.formatLongNumber(coinsAmount);
        }

        /// <summary>
        /// Waits half a second after the last slice, then takes the counter out of animation mode
        /// and closes the popup.
        /// </summary>
        private IEnumerator onLastCoinAdded()
        {
            yield return new WaitForSeconds(0.5f);

            coinsQuantity.disableAnimationMode();

            hideInitiated();
        }

        private void onClaimButtonClick()
        {
            signalClaimClick.Invoke();
            launchCoinsFlyAnimation();
        }

        public static void createPopUp(GameScene parent, Params my_params, Callback<ChestCoinsPopUp> callback)
        {
            openPopUp<ChestCoinsPopUp>(parent, "ChestCoinsPopUp", delegate(ChestCoinsPopUp popup)
            {
                popup.init(my_params);
                callback(popup);
            });
        }
    }
}
