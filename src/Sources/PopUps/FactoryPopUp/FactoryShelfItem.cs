/*
 * Shows one factory shelf as locked, for sale, or available with an optional product. A click on a
 * stocked shelf starts the move to the barn through the pop-up's box animations. init stores the
 * slot id and pop-up and connects both buttons, and refreshRow supplies the state that the click
 * handler reads.
 */
using Sources.Builder.Entities;
using Sources.Builder.Factory;
using UnityEngine;

namespace Sources.PopUps.FactoryPopUp
{
    public class FactoryShelfItem : MonoBehaviour
    {
        public static CallbackVoid hookOnMoveToBarn;

        public GGButton meButton;
        public UI2DSprite productSprite;
        public FactoryBuyBoxButton buyButton;
        public GameObject lockedView;

        private int shelfId;
        private FactoryPopUp parent;
        private FactoryPieceInfo info;

        public void init(int id, FactoryPopUp popup)
        {
            shelfId = id;
            parent = popup;
            meButton.signalOnClick.AddListener(onClick);
            buyButton.signalBuyBoxClick.AddListener(popup.boxAnimations.startBuyShelf);
        }

        public void refreshRow(FactoryPieceInfo newInfo)
        {
            info = newInfo;
            // The locked view appears only when the shelf is neither available nor for sale.
            lockedView.SetActive(!info.isAvailable && !info.isForSale);
            buyButton.gameObject.SetActive(info.isForSale);
            if (info.isForSale)
                buyButton.refreshBox(info);
            meButton.gameObject.SetActive(info.isAvailable);
            productSprite.gameObject.SetActive(info.productInside != null);
            if (info.productInside != null)
                productSprite.sprite2D = BarnProduct.getIcon(info.productInside);
        }

        private void onClick()
        {
            // Clicks do nothing before the first refresh or on an empty shelf.
            if (info == null || info.productInside == null)
                return;
            if (hookOnMoveToBarn != null)
                hookOnMoveToBarn();
            parent.boxAnimations.startMoveToBarn(shelfId);
        }
    }
}
