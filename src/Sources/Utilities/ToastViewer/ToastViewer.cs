/*
 * Shows short text toasts that spawn under toastStartPoint, rise 300 units over one second and
 * fade during the last 0.2 seconds, after which the tween removes them. Calls that arrive close
 * together are delayed so that toast starts are at least half a second apart. lastToastEndTime
 * holds the earliest time the next toast may start.
 */
using UnityEngine;
using Sources.Utilities;


namespace Sources.Utilities.ToastViewer
{
    public class ToastViewer : MonoBehaviour
    {
        private UTweenManager tween;

        public GameObject prefabToastLabel;

        public UIPanel panel;
        public UIWidget toastStartPoint;

        private const float MOVE_TOAST = 300f;
        private const float MIN_TIME_BETWEEN_TOASTS = 0.5f;
        private const float TOAST_DURATION = 1f;

        private float lastToastEndTime;

        public void showToast(string text)
        {
            // The tween manager is created on the first toast and reused afterwards.
            if (tween == null)
                tween = NGUITools.AddMissingComponent<UTweenManager>(gameObject);
            
            gameObject.SetActive(true);

            float curTime = Time.time;

            float offset;
            
            // Example: calls at t=10 and t=10.1 give the first a delay of 0 and set 10.5; the
            // second gets a delay of 0.4 and sets 11.0.
            if (lastToastEndTime > curTime){
                offset = lastToastEndTime - curTime;
                lastToastEndTime += MIN_TIME_BETWEEN_TOASTS;
            }  
            else{
                offset = 0f;
                lastToastEndTime = curTime + MIN_TIME_BETWEEN_TOASTS;
            }  

            tween.delayTime(offset, () =>
                startToastAnimation(text));
                
            // Raised to the top depth on every call, so the toast draws over any panel opened
            // since the last one.
            panel.depth = GameScene.TopMostDepth;
        }

        private void startToastAnimation(string text)
        {
            GameObject toast = NGUITools.AddChild(toastStartPoint.gameObject, prefabToastLabel);
            UIWidget toastWidget = toast.GetComponent<UIWidget>();
            CandyLabel toastWidgetLabel = toastWidget.GetComponent<CandyLabel>();
            toastWidgetLabel.text = text;

            UTweenable toastTweenable = NGUITools.AddMissingComponent<UTweenable>(toastWidget.gameObject);
            Vector2 toastWidgetPos = toastTweenable.getPosition();
            Vector2 destination = toastWidgetPos;
            destination.y += MOVE_TOAST;

            // The fade starts 0.2 seconds before the one-second move ends, so both finish together
            // and the move then removes the toast.
            tween.runAction(toastTweenable, UTweenAction.DelayTime(TOAST_DURATION - 0.2f).then(UTweenAction.FadeToWidget(0.2f, 0f)), 0);
            tween.runAction(toastTweenable, UTweenAction.MoveTo(TOAST_DURATION, destination).then(UTweenAction.RemoveFromParent()), 0);
        }
    }
}
