/*
 * Fades a full-screen overlay in and out, either as a black screen with text or as a blue night
 * tint. Each show variant turns on its own sprites and fades the shared background in, then calls
 * its callback after a further half second. hide fades the background out and turns every part off
 * before calling its callback. Each call stops any tween already running on the background before
 * starting its own.
 */
using UnityEngine;

namespace Sources.World.Tasks.Viewer {
    public class SomeTimeLaterViewer : MonoBehaviour {
        public UTweenManager tween;
        public UTweenable background;
        public UI2DSprite blackSprite;
        public UI2DSprite blueSprite;
        public CandyLabel text;

        private void Awake() {
            // Starts fully transparent with every part hidden, so the first show fades in from
            // nothing.
            this.background.setAlphaWidget(0);
            this.blackSprite.gameObject.SetActive(false);
            this.blueSprite.gameObject.SetActive(false);
            this.text.gameObject.SetActive(false);
        }

        public void show(CallbackVoid callback) {
            gameObject.SetActive(true);
            this.blackSprite.gameObject.SetActive(true);
            this.text.gameObject.SetActive(true);
            this.tween.stopAllActions(this.background);
            this.tween.runAction(this.background,
                UTweenAction.FadeToWidget(0.4f, 1f)
                    .then(UTweenAction.DelayTime(0.5f))
                    .then(UTweenAction.CallFunc(callback)));
        }

        public void hide(CallbackVoid callback) {
            this.tween.stopAllActions(this.background);
            this.tween.runAction(this.background, UTweenAction.FadeToWidget(0.3f, 0)
                .then(UTweenAction.DelayTime(0.1f))
                .then(UTweenAction.CallFunc(() => {
                    // The object is turned off only after the fade and the short delay, so the
                    // fade-out stays visible.
                    gameObject.SetActive(false);
                    this.blackSprite.gameObject.SetActive(false);
                    this.text.gameObject.SetActive(false);
                    this.blueSprite.gameObject.SetActive(false);
                    callback();
                })));
        }

        public void showNightMode(CallbackVoid callback) {
            gameObject.SetActive(true);
            this.blueSprite.gameObject.SetActive(true);
            this.tween.stopAllActions(this.background);
            this.tween.runAction(this.background,
                UTweenAction.FadeToWidget(0.4f, 0.52f)
                    .then(UTweenAction.DelayTime(0.5f))
                    .then(UTweenAction.CallFunc(callback)));
        }
    }
}
