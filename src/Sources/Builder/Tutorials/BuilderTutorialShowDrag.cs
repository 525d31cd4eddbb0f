/*
 * Plays a looping hint of a mouse icon dragging from one point to another, with a highlight fading
 * out at the start point. startNewAnimation stops any running hint, converts the points into this
 * object's local space and starts showOnce. showOnce schedules itself again after each pass, until
 * stopAnimation stops the tweens and hides both nodes.
 */
using UnityEngine;
using Sources.World.Map.Isometry;
using Sources.World.Map.Viewer;
using Sources.World.Map.Buildings;

namespace Sources.Builder.Tutorials {
    public class BuilderTutorialShowDrag : MonoBehaviour {

        public UTweenable highlightNode, mouseNode;
        public UI2DSprite highlightIcon, mouseIcon, mouseLoadIcon;
        public UTweenManager tween;
        private const float MOVE_SPEED = 350;

        void Awake() {
            mouseNode.gameObject.SetActive(false);
            highlightNode.gameObject.SetActive(false);
        }

        public void setMouseLoad(Sprite sprite) {
            mouseLoadIcon.sprite2D = sprite;
        }

        /// <summary>
        /// The mouse icon is drawn one level above the highlight and the load icon.
        /// </summary>
        public void setDepth(int depth) {
            highlightIcon.depth = depth;
            mouseIcon.depth = depth + 1;
            mouseLoadIcon.depth = depth;
        }

        public void stopAnimation() {
            tween.stopAllActions(highlightNode);
            tween.stopAllActions(mouseNode);
            mouseNode.gameObject.SetActive(false);
            highlightNode.gameObject.SetActive(false);
        }

        public void startNewAnimation(Vector3 globalFrom, Vector3 globalTo) {
            stopAnimation();
            Vector3 from = transform.InverseTransformPoint(globalFrom);
            Vector3 to = transform.InverseTransformPoint(globalTo);
            from.z = 0;
            to.z = 0;
            showOnce(from, to);
        }

        /// <summary>
        /// Move time is distance over 350 plus 0.3. For example, 350 units are covered in 1.3 s
        /// after a 0.3 s delay; then the mouse fades out in 0.6 s, waits 1 s and restarts. A second
        /// action drops the mouse alpha from 1 to 0.7 at about 0.39 s, while the highlight fades
        /// out over 1.5 s.
        /// </summary>
        private void showOnce(Vector2 from, Vector2 to) {
            mouseNode.setPosition(from);
            mouseNode.gameObject.SetActive(true);
            mouseNode.setAlphaWidget(1);
            highlightNode.setPosition(from);
            highlightNode.gameObject.SetActive(true);
            highlightNode.setAlphaWidget(1);
            float dist = Vector3.Distance(from, to);
            float time = dist / MOVE_SPEED;
            float secondsInterval = 0.3f + time;
            tween.runAction(mouseNode,
            UTweenAction.
            DelayTime(0.3f).
            then(UTweenAction.MoveTo(secondsInterval, to)).
            then(UTweenAction.FadeToWidget(0.6f, 0)).
            then(UTweenAction.DelayTime(1)).
            then(UTweenAction.CallFunc(() => {
                showOnce(from, to);
            })));
            tween.runAction(mouseNode,
                UTweenAction.DelayTime(0.39000002f).
                then(UTweenAction.FadeToWidget(0.1f, 0.7f))
                );
            tween.runAction(highlightNode, UTweenAction.FadeToWidget(1.5f, 0));
        }
    }
}
