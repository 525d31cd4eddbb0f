/*
 * Runs the task button. It shows an attention mark when TaskManager reports new tasks and a
 * tutorial arrow at Start when TutorialManager says it is time. On click it runs an optional
 * one-time hook, raises signalTaskIconClick and hides the arrow. createTaskIcon must be called to
 * attach the click listener and set the first attention state.
 */
using UnityEngine;

namespace Sources.World.Tasks.UI {
    public class TaskIcon : MonoBehaviour {
        public Transform taskAttentionIcon;
        /**
         * Will be executed before the normal click action
         */
        public CallbackVoid hookOnClick = null;
        public TutorialArrow arrow;

        public SignalVoid signalTaskIconClick = new SignalVoid();

        public void createTaskIcon() {
            GetComponent<GGButton>().signalOnClick.AddListener(buttonClick);
            refreshTaskAttention();
        }

        private void buttonClick() {
            if (this.hookOnClick != null) {
                this.hookOnClick();
                // Cleared after it runs, so a hook fires only on the first click after it is set.
                this.hookOnClick = null;
            }
            this.signalTaskIconClick.Invoke();
            this.hideArrow();
        }

        public void hideArrow() {
            if (this.arrow != null) {
                this.arrow.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Within this class it is called only from createTaskIcon, so callers must call it again
        /// when tasks change to keep the mark current.
        /// </summary>
        public void refreshTaskAttention() {
            if (TaskManager.Instance.hasNewTasks())
                showTaskAttentionIcon();
            else
                hideTaskAttentionIcon();
        }

        public void showTaskAttentionIcon() {
            if (taskAttentionIcon != null)
                taskAttentionIcon.gameObject.SetActive(true);
        }

        public void hideTaskAttentionIcon() {
            if (taskAttentionIcon != null)
                taskAttentionIcon.gameObject.SetActive(false);
        }

        public void Start() {
            if (arrow != null) {
                if (TutorialManager.isTimeToShowTasksArrow()) {
                    arrow.gameObject.SetActive(true);
                }
                else {
                    arrow.gameObject.SetActive(false);
                }
            }
        }
    }
}
