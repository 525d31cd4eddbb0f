/*
 * Spawns flying rewards at a source transform: an experience label, a product icon and a crystals
 * label. Each is tweened to its target and then removed. fly launches only the items that apply,
 * staggers their starts by 0.3 s, and can call back afterwards. Every item is created under
 * experienceFlyTo's parent and overlaid on the source, so items and targets share one local space.
 * Products and crystals fall back to the experience target when their own target is not set.
 */
using Sources.Builder.Entities;
using UnityEngine;

namespace Sources.Economics.Experience.UI
{
    public class ExperienceFlyAnimation : MonoBehaviour
    {
        #region Fields
        
        [Header("References")] public GameObject prefabExperienceLabel;
        public GameObject prefabFlyingIcon;
        public GameObject prefabCrystalsLabel;
        public UTweenManager tween;

        [Header("Position")] 
        public Transform experienceFlyTo;
        public Transform productFlyTo;
        public Transform crystalsFlyTo;
        #endregion
        
        #region Lifetime
        
        private T attachComponent<T>(GameObject prefab, Transform parentTransform) where T : Component
        {
            // Parents every item under experienceFlyTo's parent because startFlying compares its
            // localPosition with the target's localPosition; targets must share that parent for
            // the move to end on them.
            var obj = NGUITools.AddChild(experienceFlyTo.parent.gameObject, prefab);
            NGUIMath.OverlayPosition(obj.transform, parentTransform);
            return obj.GetComponent<T>();
        }

        private float flyExperience(float delay, int experience, Transform parentTransform)
        {
            var label = attachComponent<ExperienceLabel>(prefabExperienceLabel, parentTransform);
            label.setExperience(experience);
            Transform flyTarget = experienceFlyTo;
            return startFlying(delay, label.transform, flyTarget);
        }

        private float flyCrystals(float delay, int crystals, Transform parentTransform)
        {
            var label = attachComponent<CrystalsFlyingLabel>(prefabCrystalsLabel, parentTransform);
            label.setCrystals(crystals);
            Transform flyTarget = crystalsFlyTo;
            if (flyTarget == null)
            {
                flyTarget = experienceFlyTo;
            }
            return startFlying(delay, label.transform, flyTarget);
        }

        private float flyProduct(float delay, BarnProduct product, Transform parentTransform)
        {
            var label = attachComponent<UI2DSprite>(prefabFlyingIcon, parentTransform);
            label.sprite2D = BarnProduct.getIcon(product.id);
            Transform flyTarget = productFlyTo;
            if (flyTarget == null)
            {
                flyTarget = experienceFlyTo;
            }
            return startFlying(delay, label.transform, flyTarget);
        }

        public void flyExperienceWithProduct(Transform parentTransform, int experience, BarnProduct product)
        {
            fly(parentTransform, experience, 0, product, null);
        }
        
        public void fly(Transform parentTransform, int experience, int crystals, BarnProduct product, CallbackVoid callback)
        {
            // With experience, a product and crystals all present, they start at 0, 0.3 and 0.6 s.
            var delay = 0f;
            var flyDuration = 0f;
            if (experience > 0)
            {
                flyDuration = flyExperience(delay, experience, parentTransform);
                delay += 0.3f;
            }
            if (product != null)
            {
                flyDuration = flyProduct(delay, product, parentTransform);
                delay += 0.3f;
            }
            if (crystals > 0)
            {
                flyDuration = flyCrystals(delay, crystals, parentTransform);
            }

            if (callback != null)
            {
                // Waits for delay plus the duration of the last launched item. With experience
                // only, delay has already grown to 0.3, so the callback fires at 0.3 + 0.2 +
                // travel time.
                tween.delayTime(delay + flyDuration, callback);
            }
        }

        private float startFlying(float delay, Transform flyObj, Transform flyTarget)
        {
            var tweenable = NGUITools.AddMissingComponent<UTweenable>(flyObj.gameObject);
            // Each item starts at zero scale and grows to full size over 0.2 s once its delay has
            // passed.
            tweenable.setScale(Vector2.zero);
            
            // Scale up and fly
            tween.runAction(tweenable, UTweenAction.DelayTime(delay).then(UTweenAction.ScaleTo(0.2f, Vector2.one)));
            var targetPos = flyTarget.localPosition;
            targetPos.z = 0;
            var ourPos = flyObj.transform.localPosition;
            ourPos.z = 0;
            var distance = (Vector3.Distance(targetPos, ourPos));
            // Constant speed of 900 local units per second, so a target 450 units away takes 0.5
            // s.
            float duration = (distance) / 900f;
            // Movement starts once the 0.2 s scale-up has finished.
            tween.runAction(tweenable, UTweenAction.DelayTime(delay + 0.2f)
                .then(UTweenAction.MoveTo(duration, targetPos))
                .then(UTweenAction.RemoveFromParent()));

            // Time from the end of the item's delay until its removal, not counting the delay.
            return 0.2f + duration;
        }
        
        #endregion
    }
}
