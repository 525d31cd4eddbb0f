/*
 * Animates a fixed number of coin sprites flying from one transform to another inside a UI panel,
 * and reports progress as each coin lands. init stores the size, depth and path parameters and
 * resets the list of spawned coins. fly starts a coroutine that spawns one coin after each short
 * pause and plays the collect sound after the last launch. Each coin is instantiated under the
 * panel, placed at the start point in the panel's local space, then scaled and moved along a
 * Bezier path by a tween manager that is added on demand. When a coin finishes, it is removed and
 * the progress signal fires with a percentage; stop cancels pending launches and queues removal of
 * every tracked coin.
 */
using System.Collections;
using System.Collections.Generic;
using DragonBones.Unity;
using UnityEngine;

namespace Sources.Economics.Coins.UI
{
    public class CoinsFlyAnimation : MonoBehaviour
    {
        public class Params
        {
            /// <summary>
            /// Passed to MoveToBezier together with the end point to shape each coin's path.
            /// </summary>
            public Vector2 maxPos;
            /// <summary>
            /// startSize sets both width and height of a coin at launch; endSize / startSize is the
            /// scale it tweens to, so the defaults 60 and 100 give about 1.67.
            /// </summary>
            public int startSize = 60;
            public int endSize = 100;
            /// <summary>
            /// Assigned as the NGUI depth of every spawned coin sprite.
            /// </summary>
            public int depth = 1000;
        }
        
        #region Fields
        
        private UTweenManager _tween;

        [Header("References")] public UIPanel animationZone;
        public GameObject prefabTableSprite;
        public DragonBonesClip coinsClip;
        public AudioClip soundCollectCoins;
        
        [Header("Position")]
        public Transform coinsFlyFrom;
        public Transform coinsFlyTo;
        
        /// <summary>
        /// Number of coins per fly call, and also the divisor for the progress percentage.
        /// </summary>
        private const int COINS_QUANTITY = 5;
        private const float COINS_FLY_DURATION = 0.7f;
        private const float ANIMATION_DELAY = 0.3f;
        private const float PAUSE_BETWEEN_COINS_LAUNCHES = 0.06f;

        private Params animationParams = new Params();
        /// <summary>
        /// Coins launched since the last init, kept so stop can cancel and remove them.
        /// </summary>
        private List<TableObject> coinsObjects = new List<TableObject>();

        /// <summary>
        /// Fires once per landed coin with the share of coins landed so far, in percent.
        /// </summary>
        public SignalInt signalOnPartOfCoinsFinishedFlying = new SignalInt();
        #endregion

        #region Cached components
        
        /// <summary>
        /// Adds a UTweenManager to this object the first time one is needed, so the component needs
        /// no tween manager set up in advance.
        /// </summary>
        private UTweenManager tween {
            get
            {
                if (_tween == null)
                {
                    _tween = NGUITools.AddMissingComponent<UTweenManager>(gameObject);
                }
                return _tween;
            }
        }

        #endregion

        #region Initialization
        
        /// <summary>
        /// Call before fly: it replaces the parameters and starts a fresh list, so a later stop
        /// does not touch coins from an earlier run.
        /// </summary>
        public void init(Params initParams)
        {
            animationParams = initParams;
            coinsObjects = new List<TableObject>();
        }

        public void fly()
        {
            // Each call starts its own coroutine, so calling it again before the first run ends
            // launches another set into the same list.
            StartCoroutine(launchCoinsAnimations());
        }
        
        public void stop()
        {
            // Halts pending launches and the pending collect sound before cleaning up the coins
            // already spawned.
            StopAllCoroutines();
            if (coinsObjects != null)
            {
                foreach (TableObject sprite in coinsObjects)
                {
                    if (sprite != null)
                    {
                        // Cancels the coin's running scale and fly actions before removing it from
                        // its parent.
                        tween.stopAllActions(sprite.node);
                        tween.runAction(sprite.node, UTweenAction.RemoveFromParent());
                    }
                }
            }
        }
        
        private IEnumerator launchCoinsAnimations()
        {
            for (int i = 0; i < COINS_QUANTITY; i++)
            {
                // The pause comes before each launch, so the first coin leaves after 0.06 s and
                // the fifth after 0.3 s.
                yield return new WaitForSeconds(PAUSE_BETWEEN_COINS_LAUNCHES);
                launchCoinAnimation(i);
            }
            // Plays when the last coin is launched, not when it lands.
            SoundManager.playEffect(soundCollectCoins);
        }
        
        #endregion

        #region Lifetime
        
        private void launchCoinAnimation(int coinIndex)
        {
            var animationObject = createAnimationObjectOptimized(coinsClip);
            // Tilts the coin sprite by -35 degrees about z before it flies.
            animationObject.sprite.transform.Rotate(new Vector3(0, 0, -35f));
            // The coin is a child of the panel and its localPosition is set from this value, so
            // the world-space source point is converted into the panel's local space.
            var fromPosition = animationZone.transform.InverseTransformPoint(coinsFlyFrom.position);
            
            playAnimation(animationObject.sprite, fromPosition, animationParams.startSize, animationParams.startSize);
            
            // The float cast keeps the fraction: with 60 and 100 the ratio is about 1.67, whereas
            // integer division would give 1.
            var scaleRatio = (float)animationParams.endSize / animationParams.startSize;
            // Scaling and moving run side by side over the same 0.7 s.
            tween.runAction(animationObject.node, UTweenAction.ScaleTo(COINS_FLY_DURATION, scaleRatio));
            
            var endPosition = animationZone.transform.InverseTransformPoint(coinsFlyTo.position);
            var flyAction = UTweenAction.MoveToBezier(COINS_FLY_DURATION, animationParams.maxPos, (Vector2)endPosition);
            var callbackAction = UTweenAction.CallFunc(() => onOneCoinAnimationFinish(coinIndex));
            // Removal comes before the callback in the sequence, so the coin is gone by the time
            // the progress signal fires.
            tween.runAction(animationObject.node, flyAction.then(
                                UTweenAction.RemoveFromParent())
                           .then(callbackAction));
            
            coinsObjects.Add(animationObject);
        }
        
        private void onOneCoinAnimationFinish(int coinIndex)
        {
            // Every coin flies for the same time, so coins land in launch order. Index 2 of 5
            // reports (2 + 1) * 100 / 5 = 60, and the last coin reports 100.
            int percentReady = (coinIndex + 1) * 100 / COINS_QUANTITY;
            signalOnPartOfCoinsFinishedFlying.Invoke(percentReady);
        }
        
        /// <summary>
        /// Sizes and places the sprite. The DragonBones clip is looped only when both a renderer
        /// and a sprite name are present.
        /// </summary>
        private void playAnimation(TableSprite sprite, Vector2 initialPos, int width, int height)
        {
            UIDragonBones dragonBonesRenderer = sprite.getDragonBonesRenderer();
            FeatureSprite featureSprite = sprite.spriteName;
            sprite.width = width;
            sprite.height = height;
            sprite.transform.localPosition = initialPos;
            if (dragonBonesRenderer != null && featureSprite != null)
            {
                dragonBonesRenderer.playInfiniteCurrentClip();
            }
        }

        /// <summary>
        /// Instantiates the prefab under the panel, assigns the clip as its sprite along with the
        /// configured depth, and wraps its UTweenable and TableSprite in a TableObject. The prefab
        /// must carry both components.
        /// </summary>
        private TableObject createAnimationObjectOptimized(DragonBonesClip clip)
        {
            var sprite = new FeatureSprite(clip, null);
            var newObj = NGUITools.AddChild(animationZone.gameObject, prefabTableSprite);

            var newTween = newObj.gameObject.GetComponent<UTweenable>();
            var newSprite = newObj.GetComponent<TableSprite>();
            newSprite.spriteName = sprite;
            newSprite.depth = animationParams.depth;

            var tweenModel = new TableObject(newTween, newSprite);

            return tweenModel;
        }
        
        #endregion
    }
}
