/*
 * Keeps a label showing the player's star count. The count is refreshed from TaskManager at Start
 * and on every stars-changed signal while the component is enabled. During an animation those
 * refreshes are paused, and callers move the shown number step by step with addCount and
 * substractCount.
 */
using UnityEngine;

namespace Sources.World.Tasks.UI {
    public class StarsQuantityAutoupdate : MonoBehaviour {
        public UILabel starsLabel;

        /// <summary>
        /// Counts nested animation-mode requests; automatic updates are ignored while it is above
        /// zero, so every enable needs a matching disable.
        /// </summary>
        private int animationModeRequests = 0;
        private int starsCount = 0;
        
        public void enableAnimationMode() {
            // Syncs once before the first request, so step-by-step changes start from the current
            // total.
            if (animationModeRequests == 0)
                updateCount(TaskManager.Instance.getStarsQuantity());
            animationModeRequests++;
        }

        public void disableAnimationMode() {
            animationModeRequests--;
            // Resyncing when the last request ends replaces whatever the manual steps left on the
            // label with the real total.
            if (animationModeRequests == 0)
                updateCount(TaskManager.Instance.getStarsQuantity());
        }

        public void substractCount(int count) {
	        if (!starsLabel) return;
            starsCount -= count;
            starsLabel.text = starsCount.ToString();
        }

        public void addCount(int count) {
	        if (!starsLabel) return;
            starsCount += count;
            starsLabel.text = starsCount.ToString();
        }

        private void Start() {
            updateCount(TaskManager.Instance.getStarsQuantity());
        }

        private void OnEnable() {
            TaskManager.Instance.signalStarsChanged.AddListener(updateCount);
        }

        private void OnDisable() {
            TaskManager.Instance.signalStarsChanged.RemoveListener(updateCount);
        }

        private void updateCount(int count) {
            if (animationModeRequests > 0)
                return;

            if (!starsLabel)
	            return;
            
            starsCount = count;
            starsLabel.text = starsCount.ToString();
        }
    }
}
