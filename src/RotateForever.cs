/*
 * On Start, spins the object by 360 every 4 seconds, repeated forever. The tween manager and
 * tweenable come from the object, added by NGUITools.AddMissingComponent if they are absent.
 */
using UnityEngine;

public class RotateForever : MonoBehaviour {

    UTweenManager _tween;
    UTweenable _node;

    UTweenManager tween {
        get {
            if (_tween == null) {
                _tween = NGUITools.AddMissingComponent<UTweenManager>(this.gameObject);
            }
            return _tween;
        }
    }

    UTweenable node {
        get {
            if (_node == null) {
                _node = NGUITools.AddMissingComponent<UTweenable>(this.gameObject);
            }
            return _node;
        }
    }

    void Start () {
        tween.runAction(node, UTweenAction.RepeatForever(UTweenAction.RotateBy(4, 360)));
    }
}
