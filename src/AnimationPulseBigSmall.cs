/*
 * Makes the object pulse endlessly by alternating a 0.9-second scale to 1.05 with a 0.9-second
 * scale back to 1. The animation starts from Start, using a tween manager and a tweenable that are
 * found or added on first use.
 */
using UnityEngine;

public class AnimationPulseBigSmall : MonoBehaviour {

    UTweenManager _tween;
    UTweenable _node;
    UTweenAction bigSmallAction, scaleToLarger = UTweenAction.ScaleTo(0.9f, 1.05f),
        scaleBackToNormal = UTweenAction.ScaleTo(0.9f, 1);


    public AnimationPulseBigSmall() {
       
    }

    UTweenManager tween {
        get {
            if (_tween == null) {
                _tween = GetComponent<UTweenManager>();
                if (_tween == null) {
                    _tween = gameObject.AddComponent<UTweenManager>();
                }
            }
            return _tween;
        }
    }

    UTweenable node {
        get {
            if (_node == null) {
                _node = GetComponent<UTweenable>();
                if (_node == null) {
                    _node = gameObject.AddComponent<UTweenable>();
                }
            }
            return _node;
        }
    }

    void Start () {
        runAnimation();
	}

    void runAnimation() {
        bigSmallAction = UTweenAction.RepeatForever(scaleToLarger.then(scaleBackToNormal));
        tween.runAction(node, bigSmallAction, 0);
    }

    public void stopPulsing() {
        // Only clears the repeat flag on the shared step action; running tweens are not stopped
        // here.
        scaleBackToNormal._repeateForever = false;
    }

    public void resumePulsing() {
        // The two step actions are reused by every run, so their _nextAction links are cleared
        // before runAnimation chains them again.
        scaleBackToNormal._nextAction = null;
        scaleToLarger._nextAction = null;
        tween.stopAllActions(node);
        this.runAnimation();
    }

}
