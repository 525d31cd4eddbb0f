/*
 * Holds one map object's data (sprite, iso position and size, sorting values, optional states,
 * click action, building and animations) and reads and writes it under short JSON keys. The sprite
 * state in effect comes from the parent group's current state, looked up in statesDictionary. At
 * runtime the object is shown through an objectTransform or, when baked, a bakedNode. Tweens for
 * showing, hiding and resetting run only for unbaked objects with a transform, and darkening goes
 * to whichever of the two exists. An appear animation can play through a DragonBones renderer
 * created on demand under the object's transform.
 */
using System.Collections.Generic;
using Sources.World.Map.Animation;
using Sources.World.Map.Config;
using Sources.World.Map.DeveloperTools.MapCreator;
using Sources.World.Map.Isometry;
using Sources.World.Map.Viewer;
using Sources.World.Map.Viewer.Backing;
using Sources.World.Map.Viewer.UI;
using DragonBones.Unity;
using UnityEngine;

namespace Sources.World.Map.Entities
{
    [System.Serializable]
    public class SerObject : JSONSupport
    {
        /// <summary>
        /// Settings for what happens when the object is clicked. Only defaultAnimationAction is
        /// always written; the other settings are written only when they differ from their
        /// defaults.
        /// </summary>
        public class ClickAction : JSONSupport
        {
            public bool defaultAnimationAction = false;
            public ClickActionCategory customAnimationAction = ClickActionCategory.None;
            public string clickSound = null;
            public string clickParticleSystem = null;
            public int autoId = 0;

            public override JSONObject toJSON()
            {
                JSONObject obj = new JSONObject();

                obj.set("daa", defaultAnimationAction);
                if (customAnimationAction != ClickActionCategory.None)
                {
                    obj.set("caa", (int) customAnimationAction);
                }

                if (clickSound != null)
                {
                    obj.set("cs", clickSound);
                }

                if (clickParticleSystem != null)
                {
                    obj.set("cps", clickParticleSystem);
                }

                if (autoId > 0)
                {
                    obj.set("i", autoId);
                }

                return obj;
            }

            /// <summary>
            /// Keys checked with hasKey keep their field defaults when absent.
            /// </summary>
            public override void fromJSON(JSONObject obj)
            {
                defaultAnimationAction = obj.getBool("daa");
                if (obj.hasKey("caa"))
                {
                    customAnimationAction = (ClickActionCategory) obj.getInt("caa");
                }

                if (obj.hasKey("cs"))
                {
                    clickSound = obj.getString("cs");
                }

                if (obj.hasKey("cps"))
                {
                    clickParticleSystem = obj.getString("cps");
                }

                autoId = obj.getInt("i");
            }
        }

        public Vector3 sortingAnchor;
        public float sortingConstant;
        public IsoTransform.ColliderType colliderType;
        public string spriteName;
        public Vector3 position;
        public Vector3 size;
        public ClickAction clickAction;
        public bool flipX;
        public bool flipY;
        public List<SerSpriteState> states;
        public List<SerMapAnimation> mapAnimations;

        public IsoTransform objectTransform;
        public SerGroup parent;

        public SerBuilding building;

        /// <summary>
        /// Built by fromJSON only when the loaded state list is non-empty, keyed by stateId, with a
        /// repeated id keeping the last state. getState reads only this dictionary, so an object
        /// with an empty state list resolves no states.
        /// </summary>
        public Dictionary<string, SerSpriteState> statesDictionary;
        public MapSpriteStates statesSwitcher;
        public SerSpriteAnimation spriteAnimation;
        public MapSpriteAnimation spriteAnimationRenderer;

        public string id;
        private EditingArrow _editArrow;

        /// <summary>
        /// Cache flag and value behind screenPosition.
        /// </summary>
        private bool has_screen_point;
        private Vector3 _screenPosition;
        /// <summary>
        /// Last darkening applied by setBlack, used to skip repeated calls.
        /// </summary>
        public bool is_black;
        /// <summary>
        /// True from the start of hideAnimation until the next showAnimation.
        /// </summary>
        public bool isHiding = false;


        /// <summary>
        /// When set and there is no objectTransform, setBlack colours this node instead. The tween
        /// methods skip the object whenever it is set.
        /// </summary>
        public IsoBacking.BackingNode bakedNode = null;
        /// <summary>
        /// Tag under which the default actions are stopped in stopAnimations.
        /// </summary>
        private const int DefaultActionTag = 90600;
        /// <summary>
        /// Created on the first DragonBones appear animation and reused afterwards.
        /// </summary>
        private NativeDragonBonesRenderer nativeDragonBonesRenderer;

        /// <summary>
        /// Converted from position on first read and cached, so later changes to position do not
        /// update it.
        /// </summary>
        public Vector3 screenPosition
        {
            get
            {
                if (!has_screen_point)
                {
                    has_screen_point = true;
                    _screenPosition = Isometric.IsoToScreen(position);
                }

                return _screenPosition;
            }
        }

        /// <summary>
        /// Returns the texture of the state matching the parent group's current state, falling back
        /// to spriteName. Example: with the group in "built" and a "built" entry in
        /// statesDictionary, that entry's stateTexture is returned. With no parent, no state or no
        /// matching entry, spriteName is returned.
        /// </summary>
        public string getCurrentSpriteName()
        {
            string state_id = getCurrentState();
            if (state_id != null)
            {
                var state = getState(state_id);
                if (state != null)
                {
                    return state.stateTexture;
                }
            }

            return spriteName;
        }

        /// <summary>
        /// Objects have no state of their own; they read it from the parent group chain, and null
        /// means no state applies.
        /// </summary>
        public string getCurrentState()
        {
            if (parent != null)
            {
                return parent.getCurrentState();
            }

            return null;
        }

        private SerSpriteState getState(string stateId)
        {
            if (stateId != null)
            {
                if (statesDictionary != null && statesDictionary.ContainsKey(stateId))
                {
                    var state = statesDictionary[stateId];
                    return state;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search that returns the first animation of the given type, or null.
        /// </summary>
        public SerMapAnimation getAnimationForType(MapAnimationType type)
        {
            if (mapAnimations != null)
            {
                foreach (var mapAnimation in mapAnimations)
                {
                    if (mapAnimation.type == type)
                    {
                        return mapAnimation;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a clip reference into the configured animation file. Returns null when no
        /// MapConfig instance exists. When the file name is not found, it also logs an error and
        /// returns null.
        /// </summary>
        public DragonBonesClip getClip(string fileName, string clipName)
        {
            var config = MapConfig.Instance;

            if (config != null)
            {
                var file = config.mapAnimations.getValue(fileName);

                if (file == null)
                {
                    Debug.LogError("DragonBones file is missing!");
                    return null;
                }

                return new DragonBonesClip {parentFile = file, clipName = clipName};
            }

            return null;
        }

        /// <summary>
        /// Only states this object defines cause a switch. The switcher comes from the world
        /// renderer through the parent group, so parent must be set; a null switcher is ignored.
        /// </summary>
        public void transitToState(string stateId, bool animated,
            IsoTransform.AnimationType animationType = IsoTransform.AnimationType.Simplified)
        {
            var state = getState(stateId);

            if (state != null)
            {
                var stateSwitcher = parent.world.worldRenderer.getStateSwitcher(this);

                if (stateSwitcher != null)
                {
                    stateSwitcher.transitToState(state.getStateInfo(), animated, animationType, this);
                }
            }
        }

        /// <summary>
        /// Vectors are stored as objects with x, y, z keys (x, y for 2D), matching the FromJson
        /// readers below.
        /// </summary>
        public static JSONObject vector3ToJson(Vector3 vec)
        {
            JSONObject obj = new JSONObject();
            obj.set("x", vec.x);
            obj.set("y", vec.y);
            obj.set("z", vec.z);
            return obj;
        }

        public static JSONObject vector2ToJson(Vector2 vec)
        {
            JSONObject obj = new JSONObject();
            obj.set("x", vec.x);
            obj.set("y", vec.y);
            return obj;
        }

        public static Vector3 vector3FromJson(JSONObject obj)
        {
            return new Vector3(obj.getFloat("x"), obj.getFloat("y"), obj.getFloat("z"));
        }

        public static Vector2 vector2FromJson(JSONObject obj)
        {
            return new Vector2(obj.getFloat("x"), obj.getFloat("y"));
        }

        /// <summary>
        /// Sorting values, position and size are always written. The collider type is omitted when
        /// None, the flips are written as 1 only when set, and the other sections are written only
        /// when non-null.
        /// </summary>
        public override JSONObject toJSON()
        {
            JSONObject obj = new JSONObject();
            obj.set("sa", vector3ToJson(sortingAnchor));
            obj.set("sc", sortingConstant);
            if (colliderType != IsoTransform.ColliderType.None)
            {
                obj.set("ct", (int) colliderType);
            }

            if (building != null)
            {
                obj.set("b", building.toJSON());
            }

            if (spriteName != null)
            {
                obj.set("sn", spriteName);
            }

            if (flipX)
            {
                obj.set("fx", 1);
            }

            if (flipY)
            {
                obj.set("fy", 1);
            }

            obj.set("pos", vector3ToJson(position));
            obj.set("size", vector3ToJson(size));
            if (clickAction != null)
            {
                obj.set("_ca", clickAction.toJSON());
            }

            if (states != null)
            {
                obj.set("_s", JSONArray.toArray(states));
            }

            if (mapAnimations != null)
            {
                obj.set("_ma", JSONArray.toArray(mapAnimations));
            }

            if (id != null)
            {
                obj.set("i", id);
            }

            if (spriteAnimation != null)
            {
                obj.set("anim", spriteAnimation.toJSON());
            }

            return obj;
        }

        /// <summary>
        /// Copies the serialized data but shares clickAction, building, states, statesDictionary,
        /// mapAnimations and spriteAnimation with the source. objectTransform, parent, bakedNode
        /// and the darkening flag stay at their defaults; the owning group's rebuildReferences sets
        /// parent during a group clone.
        /// </summary>
        public SerObject clone()
        {
            var ret = new SerObject
            {
                sortingAnchor = this.sortingAnchor,
                sortingConstant = this.sortingConstant,
                colliderType = this.colliderType,
                spriteName = this.spriteName,
                flipX = this.flipX,
                flipY = this.flipY,
                position = this.position,
                size = this.size,
                clickAction = this.clickAction,
                building = this.building,
                states = this.states,
                statesDictionary = this.statesDictionary,
                mapAnimations = this.mapAnimations,
                spriteAnimation = this.spriteAnimation,
                id = this.id
            };
            return ret;
        }

        public override void fromJSON(JSONObject obj)
        {
            sortingAnchor = vector3FromJson(obj.getObject("sa"));
            sortingConstant = obj.getFloat("sc");
            colliderType = (IsoTransform.ColliderType) obj.getInt("ct");
            if (obj.hasKey("sn"))
            {
                spriteName = obj.getString("sn");
            }

            // The key's presence alone sets a flip, so an absent "fx" or "fy" leaves it false.
            if (obj.hasKey("fx"))
            {
                flipX = true;
            }

            if (obj.hasKey("fy"))
            {
                flipY = true;
            }

            if (obj.hasKey("b"))
            {
                building = JSONObject.read<SerBuilding>(obj.getObject("b"));
            }

            position = vector3FromJson(obj.getObject("pos"));
            size = vector3FromJson(obj.getObject("size"));

            if (obj.hasKey("_ca"))
            {
                clickAction = JSONObject.read<ClickAction>(obj.getObject("_ca"));
            }

            if (obj.hasKey("anim"))
            {
                spriteAnimation = JSONObject.read<SerSpriteAnimation>(obj.getObject("anim"));
            }

            if (obj.hasKey("_s"))
            {
                states = JSONArray.read<SerSpriteState>(obj.getArray("_s"));
                if (states.Count > 0)
                {
                    statesDictionary = new Dictionary<string, SerSpriteState>();
                    foreach (var state in states)
                    {
                        statesDictionary[state.stateId] = state;
                    }
                }
            }

            if (obj.hasKey("_ma"))
            {
                mapAnimations = JSONArray.read<SerMapAnimation>(obj.getArray("_ma"));
            }


            if (obj.hasKey("i"))
            {
                this.id = obj.getString("i");
            }
        }

        /// <summary>
        /// Acts only on unbaked objects with a tween node. It cancels the tagged default actions
        /// plus any position and scale tweens. With make_normal, it also restores full scale and
        /// moves x and y back to the screen point of the transform's iso position, keeping the
        /// current z.
        /// </summary>
        public void stopAnimations(bool make_normal)
        {
            if (bakedNode == null && objectTransform != null && objectTransform.hasTweenNode())
            {
                UTweenable tweenNode = objectTransform.tweenNode;

                UTweenManager t = IsoSorting.Instance.tween;
                t.stopAllActionsByTag(tweenNode, DefaultActionTag);
                t.stopAllActionsByField(tweenNode, UTweenAction.Field.Position);
                t.stopAllActionsByField(tweenNode, UTweenAction.Field.Scale);
                if (make_normal)
                {
                    tweenNode.setScale(Vector2.one);
                    Vector3 resetPosition = Isometric.IsoToScreen(objectTransform.Position);
                    Vector3 currentPosition = tweenNode.transform.position;

                    currentPosition.x = resetPosition.x;
                    currentPosition.y = resetPosition.y;
                    tweenNode.transform.position = currentPosition;
                }
            }
        }

        /// <summary>
        /// Sets isHiding, then tweens the node's scale to (1, 0) with an ease-in and deactivates
        /// its GameObject in the chained callback.
        /// </summary>
        public void hideAnimation()
        {
            if (bakedNode == null && objectTransform != null)
            {
                isHiding = true;
                var node = objectTransform.tweenNode;
                UTweenManager t = IsoSorting.Instance.tween;

                var action = UTweenAction.Ease(Easing.EaseIn2, UTweenAction.ScaleTo(0.5f, new Vector2(1.0f, 0.0f)))
                    .then(UTweenAction.CallFunc(() => { node.gameObject.SetActive(false); }));
                t.runAction(node, action);
            }
        }

        /// <summary>
        /// With FullAnimation and a playable AppearAnimation clip, the DragonBones path runs.
        /// Otherwise the node is activated and eased back to scale (1, 1). Unless redraw is true,
        /// the tween starts from the flattened (1, 0) scale; on a redraw it grows from whatever
        /// scale the node already has.
        /// </summary>
        public void showAnimation(bool redraw = false, IsoTransform.AnimationType animationType = IsoTransform.AnimationType.Simplified)
        {
            if (bakedNode == null && objectTransform != null)
            {
                isHiding = false;
                SerMapAnimation serMapAnimation = getAnimationForType(MapAnimationType.AppearAnimation);
                
                if (canPlayDragonbonesAppearAnimation(serMapAnimation, animationType))
                {
                    playDragonbonesAppearAnimation(serMapAnimation);
                }
                else
                {
                    var node = objectTransform.tweenNode;
                    UTweenManager t = IsoSorting.Instance.tween;

                    node.gameObject.SetActive(true);
                    if (!redraw)
                    {
                        node.setScale(new Vector2(1.0f, 0.0f));
                    }

                    var action = UTweenAction.Ease(Easing.EaseOutBack, UTweenAction.ScaleTo(1.2f, new Vector2(1.0f, 1.0f)));
                    t.runAction(node, action);
                }
            }
        }

        /// <summary>
        /// True only for FullAnimation with an existing appear entry and a clip whose file exists
        /// and passes DragonBonesClip.isValid.
        /// </summary>
        public bool canPlayDragonbonesAppearAnimation(SerMapAnimation serMapAnimation, IsoTransform.AnimationType animationType)
        {
            if (animationType == IsoTransform.AnimationType.FullAnimation && serMapAnimation != null)
            {
                var dragonBonesClip = getClip(serMapAnimation.fileName, serMapAnimation.clipName);

                return dragonBonesClip != null && DragonBonesClip.isValid(dragonBonesClip);
            }
            
            return false;
        }
        
        /// <summary>
        /// Skipped when the object's GameObject is inactive. While the clip plays, the sprite is
        /// hidden and the local scale reset. The completion callback hides the renderer again and
        /// re-enables the sprite, so the static sprite returns when the clip ends.
        /// </summary>
        public void playDragonbonesAppearAnimation(SerMapAnimation serMapAnimation)
        {
            if (objectTransform.gameObject.activeSelf)
            {
                var dragonBonesClip = getClip(serMapAnimation.fileName, serMapAnimation.clipName);

                objectTransform.transform.localScale = Vector3.one;
                setEnableSprite(false);

                if (nativeDragonBonesRenderer == null)
                {
                    nativeDragonBonesRenderer = createDragonBonesRenderer();
                }

                nativeDragonBonesRenderer.gameObject.SetActive(true);
                nativeDragonBonesRenderer.color = Color.white;
                nativeDragonBonesRenderer.height = 0.01f;
                nativeDragonBonesRenderer.width = 0.01f;

                nativeDragonBonesRenderer.playClip(dragonBonesClip, 1,
                    () =>
                    {
                        nativeDragonBonesRenderer.gameObject.SetActive(false);
                        setEnableSprite(true);
                    });
            }
        }
        
        /// <summary>
        /// Parents the renderer to the object's transform at local origin, so it sits on the object
        /// and moves with it.
        /// </summary>
        private NativeDragonBonesRenderer createDragonBonesRenderer()
        {
            var repeatEffect = new GameObject("NativeDragonBonesRenderer");
            repeatEffect.transform.parent = objectTransform.transform;
            repeatEffect.transform.localPosition = Vector3.zero;
            
            return repeatEffect.AddComponent<NativeDragonBonesRenderer>();
        }

        /// <summary>
        /// Does nothing when the transform or its sprite is missing.
        /// </summary>
        private void setEnableSprite(bool isEnable)
        {
            if (objectTransform == null)
            {
                return;
            }
            
            if (objectTransform.sprite != null)
            {
                objectTransform.sprite.enabled = isEnable;
            }
        }

        /// <summary>
        /// Creates the arrow only once and places it like the group timer: 0.8 of the transform's
        /// height above its iso position, converted to screen space and lowered by 10 in z.
        /// </summary>
        public void createEditingArrow()
        {
            if (_editArrow == null)
            {
                _editArrow = parent.world.worldRenderer.createEditingArrow();
                IsoTransform tr = objectTransform;
                Vector3 size = tr.Size;
                var screenPos = Isometric.IsoToScreen(tr.Position + Vector3.up * size.y * 0.8f);
                screenPos.z -= 10;
                _editArrow.transform.position = screenPos;
            }
        }

        /// <summary>
        /// Destroys the arrow object and clears the field, so createEditingArrow can build a new
        /// one.
        /// </summary>
        public void removeEditingArrow()
        {
            if (_editArrow != null)
            {
                UnityEngine.Object.Destroy(_editArrow.gameObject);
                _editArrow = null;
            }
        }

        /// <summary>
        /// Darkened objects use opaque grey, 80/255 (about 0.31) per channel. Normal objects use
        /// white, which leaves the sprite's colours unchanged.
        /// </summary>
        private static Color getBlackColor(bool is_black)
        {
            if (is_black)
            {
                return new Color32(80, 80, 80, 255);
            }

            return Color.white;
        }

        private static void setSpriteColor(SpriteRenderer ren, bool is_black)
        {
            if (ren != null)
            {
                ren.color = getBlackColor(is_black);
            }
        }

        /// <summary>
        /// Acts only on a change. It tints the sprite when the object is drawn through a transform,
        /// otherwise the baked node. With neither, only the flag is recorded.
        /// </summary>
        public void setBlack(bool newIsBlack)
        {
            if (is_black != newIsBlack)
            {
                this.is_black = newIsBlack;
                if (objectTransform != null)
                {
                    setSpriteColor(objectTransform.sprite, newIsBlack);
                }else if (bakedNode != null)
                {
                    bakedNode.SetColor(getBlackColor(newIsBlack));
                }
            }
        }
    }
}
