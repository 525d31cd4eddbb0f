/*
 * Fills a floating info panel for one barn product: title, production time, price, how many the
 * barn holds, and a locked or unlocked layout showing the required level. setProduct writes all
 * labels in one pass. While followNode is set, Update moves the panel every frame so it sits over
 * that node, shifted by positionOverIcon.
 */
using System;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using Sources.Builder.Fields;
using Sources.DeveloperTools.StateLayout;
using Sources.Economics.Crystals.UI;
using UnityEngine;

namespace Sources.World.Map.Buildings.UI.FieldStartGrowing
{
    public class FieldProductInfo : MonoBehaviour
    {
        [StateLayoutEnum]
        public enum Mode
        {
            UnlockedProduct,
            LockedProduct,
        }
        
        public CrystalsPriceLabel priceLabel;
        public UILabel timeLabel;
        public UILabel titleLable;
        public UILabel inBarnLabel;
        public StateLayout stateLayout;
        public CandyLabel unlockedLevelLabel;

        [NonSerialized]
        public Transform followNode;
        
        /// <summary>
        /// Offset in parent-local units added to the followed node's position; it has no z part.
        /// </summary>
        public Vector2 positionOverIcon;

        [NonSerialized]
        Transform parentTransform;

        void Start()
        {
            parentTransform = transform.parent;
        }

        public void setProduct(BarnProductUnlockState unlockState)
        {
            BarnProduct product = unlockState.product;
            
            // Read again here because the widget calls setProduct straight after instantiating the
            // panel, before Unity has run Start, and the Update call below needs parentTransform.
            parentTransform = transform.parent;

            titleLable.text = product.title;
            timeLabel.text = TimeFormatMS.formatTime(product.productionTime);
            int price = product.productionPrice;
            // A price of 0 shows the translated "Free" text instead of a crystal amount.
            if(price == 0)
            {
                priceLabel.setText(Translation._("Free"));
            }
            else
            {
                priceLabel.setPrice(price);
            }

            int productQuantity = BarnManager.Instance.getProductQuantity(product.id);
            string yourtHavePrefix = Translation._("You have:");
            inBarnLabel.text = string.Format("{0} {1}", yourtHavePrefix, productQuantity);

            // Any state other than Available gets the locked layout along with product.minLevel.
            if(unlockState.state == BarnProductUnlockState.State.Available)
            {
                stateLayout.setState(Mode.UnlockedProduct);
            }
            else
            {
                stateLayout.setState(Mode.LockedProduct);
                unlockedLevelLabel.text = product.minLevel.ToString();
            }
            
            // Places the panel at once instead of waiting for the next frame.
            Update();
        }

        void Update()
        {
            if(followNode != null)
            {
                // Converts the followed node's world position into parent-local space, then adds
                // the offset and flattens z to 0; for example, node (100, 50) with offset (0, 80)
                // gives (100, 130, 0).
                Vector3 localPosition = parentTransform.InverseTransformPoint(followNode.position);
                transform.localPosition = new Vector3(localPosition.x + positionOverIcon.x, localPosition.y + positionOverIcon.y, 0);
            }
        }
    }
}
