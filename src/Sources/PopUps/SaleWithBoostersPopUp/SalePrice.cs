/*
 * Shows a sale's new and old price on one of four colored backgrounds. Each background has its own
 * pair of labels. init picks the pair for the requested state, switches the StateLayout to that
 * state and writes the prices from the sale info into the chosen labels. newPrice and oldPrice
 * point at the chosen pair and stay null until init runs with non-null params.
 */
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Sales;
using Sources.Economics.Sales.Info;
using UnityEngine;

namespace Sources.PopUps.SaleWithBoostersPopUp
{
    public class SalePrice : MonoBehaviour
    {
        [StateLayoutEnum]
        public enum BackgroundState
        {
            Green,
            Pink,
            Blue,
            Halloween
        }

        public StateLayout backgroundStateLayout;
        
        [SerializeField]
        private CandyLabel blueNewPrice;

        [SerializeField]
        private CandyLabel blueOldPrice;

        [SerializeField]
        private CandyLabel greenNewPrice;

        [SerializeField]
        private CandyLabel greenOldPrice;

        [SerializeField]
        private CandyLabel pinkNewPrice;

        [SerializeField]
        private CandyLabel pinkOldPrice;

        [SerializeField]
        private CandyLabel halloweenNewPrice;

        [SerializeField]
        private CandyLabel halloweenOldPrice;

        [System.NonSerialized]
        public CandyLabel newPrice;

        [System.NonSerialized]
        public CandyLabel oldPrice;

        private BackgroundState currentState;

        private SalePriceParams salePriceParams;
        
        public void init(SalePriceParams someSalePriceParams)
        {
            // Null params log an error and leave every label and the layout untouched.
            if (someSalePriceParams == null)
            {
                Debug.LogError("Sale price params is missing");
                return;
            }
            
            salePriceParams = someSalePriceParams;
            currentState = salePriceParams.state;

            switch (currentState)
            {
                case BackgroundState.Green:
                    newPrice = greenNewPrice;
                    oldPrice = greenOldPrice;
                    break;
                case BackgroundState.Pink:
                    newPrice = pinkNewPrice;
                    oldPrice = pinkOldPrice;
                    break;
                case BackgroundState.Blue:
                    newPrice = blueNewPrice;
                    oldPrice = blueOldPrice;
                    break;
                case BackgroundState.Halloween:
                    newPrice = halloweenNewPrice;
                    oldPrice = halloweenOldPrice;
                    break;
                // Reached only for values outside the four named states, such as a cast int; the
                // blue labels are used then.
                default:
                    newPrice = blueNewPrice;
                    oldPrice = blueOldPrice;
                    break;
            }

            // A missing layout is only logged at info level; the prices are still written.
            if (backgroundStateLayout != null)
            {
                backgroundStateLayout.setState(currentState);
            }
            else
            {
                Debug.Log("Background state layout is missing");
            }
                

            // The state and labels are already chosen before this check, so a missing sale info
            // still switches the background but leaves the price texts unchanged.
            if (salePriceParams.saleInfo != null)
            {
                ISaleInfo saleInfo = salePriceParams.saleInfo;
                InAppPrice inAppPrice = saleInfo.getPrice();

                // Each price is written only if both the price and its label exist, so an absent
                // old price leaves that label's existing text.
                if (inAppPrice != null && newPrice != null)
                {
                    newPrice.text = inAppPrice.ToString();
                }

                InAppPrice inAppOldPrice = saleInfo.getOldPrice();
                
                if (inAppOldPrice != null && oldPrice != null)
                {
                    oldPrice.text = inAppOldPrice.ToString();
                }
            }
            else
            {
                Debug.LogError("Sale info is missing");
            }
        }

        public class SalePriceParams
        {
            public BackgroundState state;

            public ISaleInfo saleInfo;
        }
    }
}
