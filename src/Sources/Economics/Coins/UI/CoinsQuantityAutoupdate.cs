/*
 * Keeps a label showing the coin balance, updating it from the coins manager's update signal while
 * the component is enabled. In animation mode, signal updates are ignored and callers move the
 * shown number themselves with addCount and substractCount. When the mode ends, the label resyncs
 * to the real balance.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Sources.Economics.Coins.UI
{
    public class CoinsQuantityAutoupdate : MonoBehaviour
    {
        #region Fields
        
        public UILabel coinsLabel;
        
        /// <summary>
        /// Count of enableAnimationMode calls not yet matched by disableAnimationMode; signal
        /// updates are frozen while it is above zero.
        /// </summary>
        private int animationModeRequests;
        
        #endregion
        
        #region Manipulation with values
        
        /// <summary>
        /// The number currently shown. It starts at -1 so that any real balance, including 0,
        /// differs from it and gets written.
        /// </summary>
        private int lastQuantity = -1;
        
        // this can be called several times, but it has no effect until the
        // number of calls is balanced by disableAnimationMode call
        public void enableAnimationMode()
        {
            // Syncs to the real balance before freezing, so add and subtract steps start from the
            // current value.
            if (animationModeRequests == 0)
                updateCount(CoinsManager.Instance.coinsQuantity);
            
            animationModeRequests++;
        }
        
        public void disableAnimationMode()
        {
            animationModeRequests--;
            
            // Only the call that balances the last enable resyncs the label to the real balance.
            if (animationModeRequests == 0)
                updateCount(CoinsManager.Instance.coinsQuantity);
        }
        
        public void substractCount(int count)
        {
            if (!coinsLabel)
                return;
            
            // Changes only the shown number, not the balance held by the coins manager.
            lastQuantity -= count;
            
            coinsLabel.text = NumbersFormat.formatLongNumber(lastQuantity);
        }
        
        public void addCount(int count)
        {
            if (!coinsLabel)
                return;
            
            lastQuantity += count;
            
            coinsLabel.text = NumbersFormat.formatLongNumber(lastQuantity);
        }
        
        private void Start()
        {
            updateCount(CoinsManager.Instance.coinsQuantity);
        }
        
        private void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable means a disabled label is neither
            // updated nor left registered.
            CoinsManager.Instance.signalOnCoinsUpdated.AddListener(updateCount);
        }
        
        private void OnDisable()
        {
            CoinsManager.Instance.signalOnCoinsUpdated.RemoveListener(updateCount);
        }
        
        private void updateCount(int count)
        {
            if (animationModeRequests > 0)
                return;
            if (!coinsLabel)
                return;
            if (lastQuantity != count)
            {
                lastQuantity = count;
                coinsLabel.text = NumbersFormat.formatLongNumber(count);
            }
        }
        
        #endregion
    }
}
