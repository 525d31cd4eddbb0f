/*
 * Keeps a UI label in step with the piggy coin count by listening to the manager's update signal
 * while the component is enabled. A counted animation mode freezes these updates so that callers
 * can move the shown number with addCount and substractCount. The real count is written when the
 * first animation request starts and again when the last one ends.
 */
using UnityEngine;

namespace Sources.Economics.PiggyEvent.UI
{
    public class PiggyCoinsQuantityAutoupdate : MonoBehaviour
    {
        public UILabel coinsLabel;

        /// <summary>
        /// Number of open animation requests; while it is above zero, updateCount ignores the
        /// signal.
        /// </summary>
        private int animationModeRequests;
        /// <summary>
        /// Last value written to the label. Starting at -1 makes the first updateCount with a
        /// non-negative count write the label.
        /// </summary>
        private int lastQuantity = -1;

        public void enableAnimationMode()
        {
            if (animationModeRequests == 0)
            {
                // The label is synced before the counter rises, because updateCount ignores all
                // calls once the counter is above zero.
                updateCount(PiggyEventManager.Instance.piggyCoins);
            }
            animationModeRequests++;
        }

        public void disableAnimationMode()
        {
            animationModeRequests--;
            if (animationModeRequests == 0)
            {
                updateCount(PiggyEventManager.Instance.piggyCoins);
            }
        }

        /// <summary>
        /// Moves the shown number relative to the last written value without reading the manager.
        /// The label changes, but the coin count held by the manager does not.
        /// </summary>
        public void substractCount(int count)
        {
            if (!coinsLabel)
            {
                return;
            }

            lastQuantity -= count;
            coinsLabel.text = NumbersFormat.formatLongNumber(lastQuantity);
        }

        public void addCount(int count)
        {
            if (!coinsLabel)
            {
                return;
            }

            lastQuantity += count;
            coinsLabel.text = NumbersFormat.formatLongNumber(lastQuantity);
        }

        private void Start()
        {
            updateCount(PiggyEventManager.Instance.piggyCoins);
        }

        private void OnEnable()
        {
            PiggyEventManager.Instance.signalOnPiggyCoinsUpdated.AddListener(updateCount);
        }

        private void OnDisable()
        {
            PiggyEventManager.Instance.signalOnPiggyCoinsUpdated.RemoveListener(updateCount);
        }

        /// <summary>
        /// Skips the write when the count is unchanged, so repeated signals with the same value
        /// leave the label alone.
        /// </summary>
        private void updateCount(int count)
        {
            if (animationModeRequests > 0)
            {
                return;
            }

            if (!coinsLabel)
            {
                return;
            }

            if (lastQuantity != count)
            {
                lastQuantity = count;
                coinsLabel.text = NumbersFormat.formatLongNumber(count);
            }
        }
    }
}
