// The map viewer's small parts, written for this project's callers: the click action of a map
// object, sprite states and frame animation, the baker of static groups, the task timer and
// editing arrow widgets, the farm name and entrance gate buildings, and the world states of the
// player's own farm and of a friend's farm.
using System;
using System.Collections.Generic;
using Sources.World.Map.Animation;
using Sources.World.Map.Buildings;
using Sources.World.Map.Config;
using Sources.World.Map.Entities;
using Sources.World.Map.Isometry;
using Sources.World.Tasks;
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
            return true;
        }
    }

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

    public class MapSpriteAnimation : MonoBehaviour
    {
        [NonSerialized] public int FPS = 1;
        [NonSerialized] public List<string> visibleInStates;
        [NonSerialized] public List<Sprite> sprites;

        private SpriteRenderer spriteRenderer;
        private bool playing = true;
        private float time;

        // The frames play only in the listed states (in any state when none is listed).
        public void setState(string stateId)
        {
            playing = visibleInStates == null || visibleInStates.Count == 0 || visibleInStates.Contains(stateId);
            time = 0;
        }

        private void Update()
        {
            if (!playing || sprites == null || sprites.Count == 0 || FPS <= 0)
                return;
            if (spriteRenderer == null)
                spriteRenderer = GetComponent<SpriteRenderer>();
            time += Time.deltaTime;
            spriteRenderer.sprite = sprites[(int)(time * FPS) % sprites.Count];
        }
    }

    public class PlayersWorldStateInfo : IWorldStateInfo
    {
        public List<CompletedTask> getCompletedTasks()
        {
            return Api.Instance.currentPlayer.completedTasks;
        }

        public bool areClicksAllowed()
        {
            return true;
        }

        public bool isWorldUIAllowed()
        {
            return true;
        }

        public bool isHeroAllowed(string heroId)
        {
            return true;
        }

        public bool isCurrentPlayerMode()
        {
            return true;
        }

        public PlayerShort getPlayerInfo()
        {
            return Api.Instance.currentPlayer;
        }

        public string getFarmName()
        {
            return Api.Instance.currentPlayer.farmName;
        }
    }

    // A friend's farm is only looked at: no taps, no building UI, no task heroes of the player.
    public class FriendWorldStateInfo : IWorldStateInfo
    {
        private readonly PlayerShort friend;

        public FriendWorldStateInfo(PlayerShort friend)
        {
            this.friend = friend;
        }

        public List<CompletedTask> getCompletedTasks()
        {
            return friend.completedTasks;
        }

        public bool areClicksAllowed()
        {
            return false;
        }

        public bool isWorldUIAllowed()
        {
            return false;
        }

        public bool isHeroAllowed(string heroId)
        {
            return true;
        }

        public bool isCurrentPlayerMode()
        {
            return false;
        }

        public PlayerShort getPlayerInfo()
        {
            return friend;
        }

        public string getFarmName()
        {
            return friend.farmName;
        }
    }
}

namespace Sources.World.Map.Viewer.Backing
{
    // Static groups are drawn as plain sprites with no click, state or tween.
    public class IsoBacking : MonoBehaviour
    {
        public class BackingNode
        {
            public SpriteRenderer renderer;

            public void SetColor(Color color)
            {
                renderer.color = color;
            }
        }

        private readonly List<GameObject> baked = new List<GameObject>();

        public void bakeIsoObject(SerObject obj)
        {
            var go = new GameObject("baked_" + baked.Count);
            go.transform.parent = transform;
            Vector3 p = Isometric.IsoToScreen(obj.position);
            p.z = Isometric.IsoToScreen(obj.position + obj.sortingAnchor).z + obj.sortingConstant;
            go.transform.position = p;
            var node = new BackingNode { renderer = go.AddComponent<SpriteRenderer>() };
            node.renderer.sprite = MapConfig.Instance.mapSprites.getValue(obj.getCurrentSpriteName());
            node.renderer.flipX = obj.flipX;
            node.renderer.flipY = obj.flipY;
            if (obj.is_black)
                node.SetColor(new Color32(80, 80, 80, 255));
            obj.bakedNode = node;
            baked.Add(go);
        }

        public void finishBaking()
        {
        }

        public void Destroy()
        {
            foreach (var go in baked)
                Destroy(go);
            baked.Clear();
        }
    }
}

namespace Sources.World.Map.Viewer.UI
{
    public class BuildingTimer : MonoBehaviour
    {
        public UILabel timeLabel;
        public UI2DSprite heroIcon;

        private TimerInfo info;

        public void init(TimerInfo newInfo)
        {
            info = newInfo;
            if (heroIcon != null && info.task != null && MapConfig.Instance != null)
                heroIcon.sprite2D = MapConfig.Instance.tasks.getValue(info.task.timerHeroIcon);
            Update();
        }

        public void hideTimer()
        {
            Destroy(gameObject);
        }

        private void Update()
        {
            if (info != null && timeLabel != null)
                timeLabel.text = TimeFormatMS.formatTime(Math.Max(0L, info.getTimeTillEnd()));
        }
    }

    public class EditingArrow : MonoBehaviour
    {
    }
}

namespace Sources.World.Map.Viewer.FarmName
{
    public class FarmNameBuilding : BuildingBase
    {
        private UILabel label;

        protected override void onInit(SerObject obj)
        {
            gameObject.name = "FarmName";
            label = worldRenderer.createFarmNameLabel();
            if (label != null)
            {
                label.text = worldRenderer.worldState.getFarmName();
                Vector3 p = Isometric.IsoToScreen(obj.position + Vector3.up * obj.size.y * 0.8f);
                p.z -= 10;
                label.transform.position = p;
            }
        }
    }
}

namespace Sources.World.Map.Heroes.MapObject.EntranceGate
{
    public class EntranceGateBuilding : BuildingBase
    {
        protected override void onInit(SerObject obj)
        {
            gameObject.name = "EntranceGate_" + id;
        }
    }
}
