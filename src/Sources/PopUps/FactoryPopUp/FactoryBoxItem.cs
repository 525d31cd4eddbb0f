/*
 * A single queue-slot widget that shows an open empty box or a closed box with a product icon, and
 * can show a drag preview in its place. The preview overrides the drawn state until it is stopped,
 * and then the widget is redrawn from the last stored box info.
 */
using UnityEngine;
using Sources.DeveloperTools.StateLayout;
using Sources.Builder.Factory;
using Sources.Builder.Entities;

namespace Sources.PopUps.FactoryPopUp
{
    public class FactoryBoxItem : MonoBehaviour
    {
        [StateLayoutEnum]
        public enum FactoryBoxItemType
        {
            Open,
            Close,
        }

        public StateLayout stateLayout;
        public UI2DSprite productSprite;

        private FactoryPieceInfo boxInfo;
        private BarnProduct previewProduct;

        private UTweenable tweenNode;

        public UTweenable getTweenNode()
        {
            // The tween component is added on first use and cached.
            if (tweenNode == null)
            {
                this.tweenNode = NGUITools.AddMissingComponent<UTweenable>(gameObject);
            }
            return this.tweenNode;
        }

        //------------------------------//
        //       Public Functions       //
        //------------------------------//

        public void refreshRow(FactoryPieceInfo newBoxInfo)
        {
            this.boxInfo = newBoxInfo;

            // While a preview is showing, the new info is only stored; stopPreview draws it later.
            if (previewProduct == null)
            {
                redrawWidget();
            }
        }
            
        private void redrawWidget()
        {
            // An unavailable box is not redrawn and keeps whatever state it last had.
            if (boxInfo.isAvailable)
            {
                if (boxInfo.productInside != null)
                {
                    stateLayout.setState(FactoryBoxItemType.Close);
                    productSprite.sprite2D = BarnProduct.getIcon(boxInfo.productInside);
                }
                else
                {
                    stateLayout.setState(FactoryBoxItemType.Open);
                }
            }
        }

        public void startPreview(BarnProduct newPreviewProduct)
        {
            this.previewProduct = newPreviewProduct;
            productSprite.sprite2D = BarnProduct.getIcon(previewProduct.id);
            stateLayout.setState(FactoryBoxItemType.Close);
        }

        public void stopPreview()
        {
            this.previewProduct = null;
            redrawWidget();
        }
    }
}
