/*
 * Shows a crystal price as a label with a crystal icon, laid out as a centered pair whose icon
 * scales with the text height. Each layout starts from the positions recorded on the first run, so
 * repeated alignments do not pile up offsets.
 */
using UnityEngine;

namespace Sources.Economics.Crystals.UI
{
    public class CrystalsPriceLabel : MonoBehaviour
    {
        #region Object references
        
        public UI2DSprite iconCrystal;
        public UILabel labelCrystal;
        
        #endregion

        #region Fields
        
        private bool originalIconSaved;
        private Vector3 savedIconPosition;
        private Vector3 savedLabelPosition;
        
        /// <summary>
        /// -100 marks that no number is shown, so the first setPrice always writes. setText resets
        /// it so that a later setPrice with the previous number still replaces the text.
        /// </summary>
        private int lastLabelCrystals = -100;
        
        #endregion

        #region Lifetime
        
        private void Start()
        {
            alignCrystalIcon();
        }

        public void setPrice(int quantity)
        {
            if (lastLabelCrystals == quantity)
            {
                return;
            }
            labelCrystal.text = NumbersFormat.formatLongNumber(quantity);
            lastLabelCrystals = quantity;
            
            alignCrystalIcon();
        }
        
        public void setText(string text)
        {
            lastLabelCrystals = -100;
            labelCrystal.text = text;
            
            alignCrystalIcon();
        }

        private void alignCrystalIcon()
        {
            // Save original icon position
            if (!originalIconSaved)
            {
                originalIconSaved = true;
                savedIconPosition = iconCrystal.transform.localPosition;
                savedLabelPosition = labelCrystal.transform.localPosition;
            }
            
            // Resetting to the saved position before measuring means every call computes from the
            // same base.
            labelCrystal.transform.localPosition = savedLabelPosition;
            var originalIconPos = savedIconPosition;
            
            // Align label in center
            var textSize = labelCrystal.getTextSize();
            // Example: text 100 wide and 40 high gives a 48-high icon. The label then moves right
            // by 24 and down by 4. The icon goes to x = -50 - 26.4 = -76.4 and 3.2 above its saved
            // y.
            var iconSize = textSize.y * 1.2f;
            iconCrystal.height = (int) iconSize;
            
            labelCrystal.transform.localPosition = new Vector2(
                labelCrystal.transform.localPosition.x + (iconSize * 0.5f),
                labelCrystal.transform.localPosition.y - (textSize.y * 0.1f)
            );
            
            // Align icon left
            originalIconPos.x = -textSize.x * 0.5f - (iconSize * 0.55f);
            // Only the saved y is kept; the icon's x is set outright from the text width.
            iconCrystal.transform.localPosition = new Vector2(
                originalIconPos.x,
                originalIconPos.y + (textSize.y * 0.08f)
            );
        }

        #endregion
    }
}
