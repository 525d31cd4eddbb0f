/*
 * Keeps a label in step with the crystal balance. It writes the balance on Start and on each
 * crystals-updated signal while the component is enabled.
 */
using UnityEngine;

namespace Sources.Economics.Crystals.UI
{
    public class CrystalsQuantityAutoupdate : MonoBehaviour
    {
        #region Object references
        
        public UILabel crystalsLabel;
        
        #endregion
        
        #region Lifetime
        
        /// <summary>
        /// Starts at -1 so the first real balance, even 0, differs and is written; when the value
        /// is unchanged, the label write is skipped.
        /// </summary>
        private int lastQuantity = -1;
        
        private void Start()
        {
            updateCount(CrystalsManager.Instance.crystalsQuantity);
        }
        
        private void OnEnable()
        {
            CrystalsManager.Instance.signalOnCrystalsUpdated.AddListener(updateCount);
        }
        
        private void OnDisable()
        {
            CrystalsManager.Instance.signalOnCrystalsUpdated.RemoveListener(updateCount);
        }
        
        private void updateCount(int count)
        {
            if (!crystalsLabel)
                return;
            if (lastQuantity != count)
            {
                lastQuantity = count;
                crystalsLabel.text = NumbersFormat.formatLongNumber(count);
            }
        }
        
        #endregion
    }
}
