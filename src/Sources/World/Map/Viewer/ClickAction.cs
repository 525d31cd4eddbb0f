/*
 * Handles a tap on a map object. onClick plays the configured click sound and particles,
 * optionally squashes the sprite in a short bounce, and calls clickHandler. It then lets the
 * attached building decide whether the active building stays selected. myObj, building and
 * clickHandler are set at runtime and are not serialized.
 */
using System;
using Sources.World.Map.Buildings;
using Sources.World.Map.Config;
using Sources.World.Map.Entities;
using Sources.World.Map.Isometry;
using UnityEngine;

namespace Sources.World.Map.Viewer
{
    public class ClickAction : MonoBehaviour
    {
        [Serializable]
        public class ConfigId
        {
            public string ID;
        }

        /// <summary>
        /// Tag of the bounce tween, so a repeated tap stops the previous bounce on the same node
        /// before starting a new one.
        /// </summary>
        private const int DefaultActionTag = 90600;

        public bool defaultAnimationAction;
        public ClickActionCategory customAnimationAction;
        public ConfigId clickSound = new ConfigId();
        public ConfigId clickParticleSystem = new ConfigId();
        [NonSerialized] public Action<ClickAction> clickHandler;
        [NonSerialized] public SerObject myObj;
        [NonSerialized] public BuildingBase building;

        // Plays the object's click feedback and reaction; true when the active building is to be
        // deselected.
        public bool onClick()
        {
            MapConfig config = MapConfig.Instance;
            if (config != null)
            {
                AudioClip clip = config.clickSounds.getValue(clickSound.ID);
                if (clip != null)
                    SoundManager.playEffect(clip);
                GameObject particles = config.particleSystems.getValue(clickParticleSystem.ID);
                if (particles != null)
                    Instantiate(particles, transform).transform.localPosition = Vector3.zero;
            }

            if (defaultAnimationAction)
            {
                // Needs an IsoTransform on the same object. Scale is reset to one, squashed to
                // (1.1,0.9) over 0.1 s, then eased back to one over 0.3 s.
                IsoTransform iso = GetComponent<IsoTransform>();
                UTweenable node = iso.tweenNode;
                IsoSorting.Instance.tween.stopAllActionsByTag(node, DefaultActionTag);
                node.setScale(Vector2.one);
                IsoSorting.Instance.tween.runAction(node, UTweenAction.ScaleTo(0.1f, new Vector2(1.1f, 0.9f))
                    .then(UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(0.3f, Vector2.one))), DefaultActionTag);
            }

            if (clickHandler != null)
                clickHandler(this);

            if (building != null)
                return building.onClick() == BuildingBase.AfterClickAction.DeselectActiveBuilding;
            // Without a building, the tap always asks for deselection.
            return true;
        }
    }
}
