/*
 * Shows or hides the piggy bank button on the level-choice scene according to whether the event is
 * active, and counts down to the event end. The button hides when the timer runs out or when the
 * manager signals that the event finished. A click first runs the finish route; if the event is
 * still active afterwards, the regular piggy popup opens.
 */
using Sources.Economics.PiggyEvent.Routes;
using Sources.Economics.Sales.UI;
using UnityEngine;

namespace Sources.Economics.PiggyEvent.UI
{
    public class PiggyEventSticker : MonoBehaviour
    {
        public GGButton piggyButton;
        public BackwardTimer piggyBackwardTimer;

        private void Start()
        {
            piggyButton.signalOnClick.AddListener(onPiggyBankClick);
            piggyBackwardTimer.signalOnTimeUp.AddListener(hide);
            init();
        }

        private void OnEnable()
        {
            PiggyEventManager.Instance.signalOnPiggyEventFinished.AddListener(hide);
        }

        private void OnDisable()
        {
            PiggyEventManager.Instance.signalOnPiggyEventFinished.RemoveListener(hide);
        }

        public void init()
        {
            if (PiggyEventManager.Instance.isPiggyEventActive())
            {
                show();
            }
            else
            {
                hide();
            }
        }

        /// <summary>
        /// Running the finish route first lets a valid pending reward be claimed. The regular popup
        /// opens only if the event is still active after that step, and its completion callback
        /// does nothing.
        /// </summary>
        private static void onPiggyBankClick()
        {
            PiggyEventFinishRoute.miniRoute(GameScene.activeScene, new MiniRouteParams(), () =>
            {
                var eventIsActive = PiggyEventManager.Instance.isPiggyEventActive();

                if (eventIsActive)
                {
                    PiggyEventRoute.startRoute(() => { });
                }
            });
        }

        public void show()
        {
            // The timer is started only once; later show calls keep the running countdown instead
            // of restarting it.
            if (!piggyBackwardTimer.isSet())
            {
                setTimer();
            }

            piggyButton.gameObject.SetActive(true);
        }

        public void hide()
        {
            piggyButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Counts down to piggyEventEnd when the event is active, and otherwise passes 0 to
        /// startTimer.
        /// </summary>
        private void setTimer()
        {
            var piggyManager = PiggyEventManager.Instance;

            long backwardTime = 0;

            if (piggyManager.isPiggyEventActive())
            {
                backwardTime = piggyManager.piggyEventEnd;
            }

            piggyBackwardTimer.startTimer(backwardTime);
        }
    }
}
