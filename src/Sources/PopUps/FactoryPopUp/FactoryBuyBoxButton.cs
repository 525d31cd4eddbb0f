/*
 * Buy button for an extra factory box: it shows the crystal price from the box info and relays
 * clicks as signalBuyBoxClick. The listener is attached in Start, so clicks before Start are not
 * relayed.
 */
using UnityEngine;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using Sources.Builder.Factory;
using Sources.Economics.Crystals;
using Sources.Economics.Crystals.UI;

namespace Sources.PopUps.FactoryPopUp
{
    public class FactoryBuyBoxButton : MonoBehaviour
    {
        public CrystalsPriceLabel priceLabel;
        public GGButton buyButton;

        public readonly SignalVoid signalBuyBoxClick = new SignalVoid();

        //------------------------------//
        //       MonoBehaviour          //
        //------------------------------//

        void Start()
        {
            buyButton.signalOnClick.AddListener(onBoxClick);
        }

        //------------------------------//
        //       Public Functions       //
        //------------------------------//

        public void refreshBox(FactoryPieceInfo newBoxInfo)
        {
            priceLabel.setPrice(newBoxInfo.purchasePrice);
        }

        //------------------------------//
        //       Private Functions       //
        //------------------------------//

        void onBoxClick()
        {
            signalBuyBoxClick.Invoke();
        }
    }
}
