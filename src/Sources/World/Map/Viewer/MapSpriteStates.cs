/*
 * Switches a map object's sprite to a state's texture, or to the object's own sprite from
 * MapConfig when the state has none. When animation is requested and the object can play it, the
 * dragonbones appear animation is used. Otherwise, when animation is requested and the state
 * animates its change, a flip tween is used; in any other case the sprite changes at once. The
 * state id is then passed to the sprite animation, if there is one.
 */
using System;
using Sources.World.Map.Animation;
using Sources.World.Map.Config;
using Sources.World.Map.Entities;
using Sources.World.Map.Isometry;
using UnityEngine;

namespace Sources.World.Map.Viewer
{
    public class MapSpriteStates : MonoBehaviour
    {
        public class State
        {
            public string stateId;
            public bool animateChange;
            public Sprite texture;
        }

        [NonSerialized] public MapSpriteAnimation spriteAnimation;

        public void transitToState(State state, bool animated, IsoTransform.AnimationType animationType, SerObject obj)
        {
            IsoTransform iso = obj.objectTransform;
            Sprite sprite = state.texture != null ? state.texture : MapConfig.Instance.mapSprites.getValue(obj.spriteName);
            SerMapAnimation appear = obj.getAnimationForType(MapAnimationType.AppearAnimation);

            if (animated && obj.canPlayDragonbonesAppearAnimation(appear, animationType))
            {
                iso.sprite.sprite = sprite;
                obj.playDragonbonesAppearAnimation(appear);
            }
            else if (animated && state.animateChange)
            {
                UTweenable node = iso.tweenNode;
                UTweenManager tween = IsoSorting.Instance.tween;
                // Earlier scale tweens are stopped first. The sprite is swapped once its height
                // reaches 0, then eased back to full size over 0.3 s.
                tween.stopAllActionsByField(node, UTweenAction.Field.Scale);
                tween.runAction(node, UTweenAction.ScaleTo(0.15f, new Vector2(1f, 0f))
                    .then(UTweenAction.CallFunc(() => { iso.sprite.sprite = sprite; }))
                    .then(UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.3f, Vector2.one))));
            }
            else
            {
                iso.sprite.sprite = sprite;
            }

            if (spriteAnimation != null)
                spriteAnimation.setState(state.stateId);
        }
    }
}
