/*
 * Animates stars that fly along a quadratic Bezier path, each star leaving a trail of short-lived
 * star animations behind it. init must be given a Params before fly is called; fly starts a
 * coroutine that launches one star every pauseBetweenStars seconds. Each star rotates, scales and
 * moves at once, then removes itself and reports progress through
 * signalOnPartOfStarsFinishedFlying, while signalOnStarStartFlying fires as each star is launched.
 * Every tween runs on the single UTweenManager this component holds.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DragonBones.Unity;
using Sources.common.animation;

namespace Sources.World.Tasks.UI {
    public class StarFlyAnimation : MonoBehaviour {
        private UTweenManager _tween;
        
        [Header("References")]
        public UIPanel animationZone;
        public DragonBonesClip starsClip;
        public GameObject prefabTableSprite;
        public GameObject prefabStarSprite;
        
        private Params animationParams = new Params();
        
        //Signal for one star start
        [NonSerialized]
        public SignalInt signalOnStarStartFlying = new SignalInt();
        //Signal with the percentage of stars that have finished flying
        [NonSerialized]
        public SignalInt signalOnPartOfStarsFinishedFlying = new SignalInt();

        /// <summary>
        /// Created on first use; the component is added to this game object only if it does not
        /// already have one.
        /// </summary>
        private UTweenManager tween {
            get {
                if (_tween == null) {
                    _tween = NGUITools.AddMissingComponent<UTweenManager>(gameObject);
                }
                return _tween;
            }
        }

        public void init(Params someParams) {
            
            animationParams = someParams;
        }

        public void fly() {
            StartCoroutine(launchStarAnimations());
        }

        private IEnumerator launchStarAnimations() {
            for (int i = 0; i < animationParams.starsCount; i++) {
                // The wait comes before each launch, so even the first star appears only after
                // pauseBetweenStars.
                yield return new WaitForSeconds(animationParams.pauseBetweenStars);
                launchStarAnimation(i);
            }
        }

        private void launchStarAnimation(int starIndex) {
            // The trail size is rounded to a whole number and used as both the width and the
            // height of each trail animation.
            int starsWay = (int) Mathf.RoundToInt(animationParams.starsWaySize);
            var middlePos = animationParams.startPos;
            // The trail starts half a star size below startPos, e.g. y 100 with startSize 40
            // starts it at y 80.
            middlePos.y -= 0.5f * animationParams.startSize;
            
            GameObject star = NGUITools.AddChild(animationZone.gameObject, prefabStarSprite);
            UTweenable tStar = NGUITools.AddMissingComponent<UTweenable>(star);

            var sStar = star.GetComponent<UI2DSprite>();
            sStar.depth = animationParams.depth;
            sStar.transform.localPosition = animationParams.startPos;
            sStar.width = animationParams.startSize;
            sStar.height = animationParams.startSize;

            StartCoroutine(showStarWay(middlePos, animationParams.maxPos, animationParams.endPos, starsWay, starsWay));

            tween.runAction(tStar, UTweenAction.RotateBy(animationParams.duration, 360));
            // The cast to float keeps 20 / 40 from truncating to 0 and gives 0.5 instead;
            // startSize must not be zero.
            var scale = (float)animationParams.endSize / animationParams.startSize;
            tween.runAction(tStar, UTweenAction.ScaleTo(animationParams.duration, scale));

            var twAnim = UTweenAction.MoveToBezier(animationParams.duration, animationParams.maxPos, animationParams.endPos);
            var twCallback = UTweenAction.CallFunc(new CallbackVoid(() => onOneStarAnimationFinish(starIndex)));
            // Move, removal and the finish callback run one after another, while the rotation and
            // scale tweens run alongside for the same duration.
            tween.runAction(tStar, twAnim.then(UTweenAction.RemoveFromParent()).then(twCallback));
            
            signalOnStarStartFlying.Invoke(starIndex);
        }

        private void onOneStarAnimationFinish(int starIndex) {
            // The percent comes from the star's index, not from a count of finished stars, and
            // integer division rounds it down: the 2nd of 3 stars gives (1+1)*100/3 = 66.
            var percent = (starIndex + 1) * 100 / animationParams.starsCount;
            signalOnPartOfStarsFinishedFlying.Invoke(percent);
        }
        
        /// <summary>
        /// Spawns one trail animation every pauseBetweenStarWays seconds at successive points of
        /// the curve, stepping t from 0 by starsWayPrecision; starsWayPrecision must be positive or
        /// the loop never ends.
        /// </summary>
        private IEnumerator showStarWay(Vector2 initialPos, Vector2 maxPos, Vector2 endPos, int width, int height) {
            int starsDepth = animationParams.depth;
            var curve = new QuadraticBezierCurve(maxPos);
            var t = 0f;
            // The tolerance still draws the end point when float rounding leaves t a little above
            // 1 instead of exactly 1.
            while (t < 1f || Math.Abs(t - 1f) < 0.01f) {
                yield return new WaitForSeconds(animationParams.pauseBetweenStarWays);
                TableObject starsObj = AnimationUtils.createAnimationObjectOptimized(starsClip, animationZone.gameObject, prefabTableSprite, starsDepth);
                AnimationUtils.playAnimation(starsObj.sprite, curve.getNextPoint(initialPos, endPos, t), width, height, true);
                // Trail points past 70% of the way only fade out. Earlier ones first grow to 2.5
                // times their size and then fade, and both kinds remove themselves afterwards.
                if (t > 0.7) {
                    tween.runAction(starsObj.node, UTweenAction.FadeToWidget(0.5f, 0).then(UTweenAction.RemoveFromParent()));
                } else {
                    tween.runAction(starsObj.node,
                        UTweenAction.ScaleTo(0.5f, 2.5f)
                            .then(UTweenAction.FadeToWidget(0.5f, 0))
                            .then(UTweenAction.RemoveFromParent()));
                }
                t += animationParams.starsWayPrecision;
            }
        }

        /// <summary>
        /// Only starsCount has a non-zero default, and that default of 1 also keeps the percent
        /// division in onOneStarAnimationFinish off zero.
        /// </summary>
        public class Params {
            public Vector2 startPos = new Vector2();
            public Vector2 maxPos = new Vector2();
            public Vector2 endPos = new Vector2();
            public int startSize = 0;
            public int endSize = 0;
            public int starsCount = 1;
            public int depth = 0;
            public float duration = 0;
            public float pauseBetweenStars = 0;
            public float pauseBetweenStarWays;
            public float starsWayPrecision;
            public float starsWaySize;
        }
    }
}
