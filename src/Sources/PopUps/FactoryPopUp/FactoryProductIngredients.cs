/*
 * Shows a factory product card with its title, production time, and an icon plus a "held/needed"
 * label for each ingredient slot. While followNode is set, the card is repositioned every frame
 * over that transform. setProduct fills the card and calls Update at once, so it is placed
 * correctly without waiting a frame.
 */
using System;
using System.Collections.Generic;
using Sources.Builder.Barn;
using Sources.Builder.Entities;
using UnityEngine;

namespace Sources.PopUps.FactoryPopUp
{
    public class FactoryProductIngredients : MonoBehaviour
    {
        public UILabel titleLabel;
        public UILabel timeLabel;
        public List<UI2DSprite> ingredientIcons = new List<UI2DSprite>();
        public List<UILabel> ingredientLabels = new List<UILabel>();
        public Vector2 positionOverIcon;

        [NonSerialized] public Transform followNode;

        // Each ingredient shows what the barn holds against what one product needs.
        public void setProduct(BarnProductUnlockState unlockState)
        {
            BarnProduct product = unlockState.product;
            titleLabel.text = product.title;
            timeLabel.text = TimeFormatMS.formatTime(product.productionTime);
            // The number of slots is the shorter of the two lists. Slots beyond the product's
            // ingredients are hidden, and all slots are hidden when ingredients is null.
            for (int i = 0; i < ingredientIcons.Count && i < ingredientLabels.Count; i++)
            {
                bool shown = product.ingredients != null && i < product.ingredients.Count;
                ingredientIcons[i].gameObject.SetActive(shown);
                ingredientLabels[i].gameObject.SetActive(shown);
                if (!shown)
                    continue;
                ProductQuantity ingredient = product.ingredients[i];
                ingredientIcons[i].sprite2D = BarnProduct.getIcon(ingredient.productId);
                // Example: with 3 in the barn and 5 needed per product, the label reads "3/5".
                ingredientLabels[i].text = BarnManager.Instance.getProductQuantity(ingredient.productId) + "/" + ingredient.quantity;
            }
            Update();
        }

        private void Update()
        {
            if (followNode != null)
            {
                // Converts the followed world position into the parent's local space, adds the
                // offset, and forces z to 0.
                Vector3 local = transform.parent.InverseTransformPoint(followNode.position);
                transform.localPosition = new Vector3(local.x + positionOverIcon.x, local.y + positionOverIcon.y, 0);
            }
        }
    }
}
