/*
 * Models a serialized map group: a tree of child groups and objects that is read from and written
 * to short JSON keys, and that controls the group's on-screen behaviour. After children are loaded
 * or cloned, rebuildReferences links each child to this group and gathers state, id and
 * click-action entries from the subtree into this group's lists, which state changes and lookups
 * then use. A state change starts in transitToState and applies, in turn, conditional visibility,
 * the state objects and the gathered state groups. setDayId applies day-based darkening and hiding
 * down the tree. World access climbs the parent chain, so a root group needs setParentWorld before
 * rendering calls reach the world renderer.
 */
using System.Collections.Generic;
using Sources.World.Map.DeveloperTools.MapCreator;
using Sources.World.Map.Isometry;
using Sources.World.Map.Viewer;
using Sources.World.Map.Viewer.UI;
using Sources.World.Tasks;
using Sources.World.Tasks.Entities;
using UnityEngine;

namespace Sources.World.Map.Entities
{
    public class SerGroup : JSONSupport
    {
        public List<SerGroup> childGroups = new List<SerGroup>();
        public List<SerObject> childObjects = new List<SerObject>();
        /// <summary>
        /// When non-null, this group owns its own currentState. Groups without it read the state of
        /// the nearest ancestor that has one (see getCurrentState).
        /// </summary>
        public string statesGroupId;
        public Transform groupTransform;

        /// <summary>
        /// Starts as "default", so transitToState with "default" does nothing until another state
        /// has been set.
        /// </summary>
        public string currentState = "default";
        public SerGroup parent;
        /// <summary>
        /// Set directly for root groups. For nested groups, the world getter fills it lazily from
        /// the parent chain.
        /// </summary>
        private SerWorld parentWorld;

        /// <summary>
        /// Filled by rebuildReferences. stateObjects holds only direct child objects that have
        /// states. The other three lists also absorb the entries each child group has already
        /// gathered, so they cover the whole subtree.
        /// </summary>
        public List<SerObject> stateObjects;
        public List<SerGroup> stateGroups;
        public List<SerObject> idObjects;
        public List<SerObject> clickActionObjects;

        /// <summary>
        /// Set on load whenever the "vis" key is present. performTransition then draws or hides the
        /// group depending on whether the new state is a key of visibleInStates.
        /// </summary>
        public bool isConditionalGroup;

        public Dictionary<string, MapVisibilityFolderStyle> visibleInStates;
        public Dictionary<string, string> stateIcons;
        
        public bool bakeGroup;
        public bool isBakedDrawn;

        /// <summary>
        /// Day thresholds used by setDayId, where 0 turns the rule off. Example: blackUntilDay 5
        /// keeps the group dark on days 1 to 4 and normal from day 5; hideOnDay 4 hides it from day
        /// 4 onwards.
        /// </summary>
        public int blackUntilDay;
        public int hideOnDay;

        /// <summary>
        /// Records the last darkening applied, so setGroupBlack walks the subtree only when the
        /// value changes.
        /// </summary>
        private bool is_black;
        /// <summary>
        /// Created lazily by getTimer and reused until hideTimer clears it.
        /// </summary>
        private BuildingTimer _timer;
        
        public void setParentWorld(SerWorld newWorld)
        {
            parentWorld = newWorld;
        }

        /// <summary>
        /// Averages positions. Each state object counts once. Each state group adds its own center
        /// as one sample unless that center is exactly zero. Direct child objects are used only
        /// when those sources sum to zero. Example: state objects at (2,0,0) and (4,0,0) give
        /// (3,0,0). With no state entries and children at (1,0,1) and (3,0,3), the result is
        /// (2,0,2). An empty group returns Vector3.zero.
        /// </summary>
        public Vector3 getGroupCenter()
        {
            Vector3 center = Vector3.zero;
            int divider = 0;
            if (stateObjects != null)
            {
                foreach (var obj in stateObjects)
                {
                    divider++;
                    center += obj.position;
                }
            }

            if (stateGroups != null)
            {
                foreach (var obj in stateGroups)
                {
                    var addCenter = obj.getGroupCenter();
                    if (addCenter != Vector3.zero)
                    {
                        divider++;
                        center += addCenter;
                    }
                }
            }

            // Runs when the state sources summed to exactly zero, which includes having none at
            // all.
            if (center == Vector3.zero && childObjects != null)
            {
                foreach (var obj in childObjects)
                {
                    divider++;
                    center += obj.position;
                }
            }

            if (divider != 0)
            {
                center /= divider;
            }

            return center;
        }

        /// <summary>
        /// Returns currentState when this group owns a state set (statesGroupId is non-null),
        /// otherwise asks the parent. Returns null when no ancestor owns one.
        /// </summary>
        public string getCurrentState()
        {
            if (statesGroupId != null)
            {
                return currentState;
            }

            if (parent != null)
            {
                return parent.getCurrentState();
            }

            return null;
        }

        /// <summary>
        /// Returns the icon sprite name for a state id, or null when no icons were loaded or the id
        /// has none.
        /// </summary>
        public string getStateIconSprite(string id)
        {
            if (stateIcons != null && stateIcons.ContainsKey(id))
            {
                return stateIcons[id];
            }

            return null;
        }

        /// <summary>
        /// On first access, walks up the parent chain and caches the result in parentWorld. A root
        /// group with no world set has no parent to ask, so setParentWorld must run first.
        /// </summary>
        public SerWorld world
        {
            get
            {
                if (parentWorld == null)
                {
                    parentWorld = this.parent.world;
                }

                return parentWorld;
            }
        }

        /// <summary>
        /// Where the group's objects attach in the scene: the parent group's transform, or the
        /// world's transform for a root group. The root case reads parentWorld directly rather than
        /// through the world getter.
        /// </summary>
        public Transform parentTransform
        {
            get
            {
                if (parent != null)
                {
                    return parent.groupTransform;
                }

                return parentWorld.worldTransform;
            }
        }

        /// <summary>
        /// Encodes each entry as a two-element array [key, value] inside one JSON array, which is
        /// the form readJSONDictionary expects.
        /// </summary>
        public static JSONArray saveJSONDictionary(Dictionary<string, string> dic)
        {
            JSONArray arr = new JSONArray();
            foreach (var kvp in dic)
            {
                List<object> obj = new List<object>();
                obj.Add(kvp.Key);
                obj.Add(kvp.Value);
                arr.root.Add(obj);
            }

            return arr;
        }

        /// <summary>
        /// Inverse of saveJSONDictionary. Entries with fewer than two elements are skipped, and a
        /// repeated key keeps the last value.
        /// </summary>
        public static Dictionary<string, string> readJSONDictionary(JSONArray arr)
        {
            var dic = new Dictionary<string, string>();
            for (int i = 0; i < arr.Count; i++)
            {
                var obj = arr.getArray(i);
                if (obj.Count >= 2)
                {
                    dic[obj.getString(0)] = obj.getString(1);
                }
            }

            return dic;
        }

        /// <summary>
        /// Writes children under "g" and "o". Each optional setting is written only when it differs
        /// from its default: bakeGroup true, day values above 0, non-null ids and icons. Visibility
        /// states are written, as [state, style-as-int] pairs, only for a conditional group with at
        /// least one entry. A conditional group with an empty map therefore reloads as
        /// non-conditional.
        /// </summary>
        public override JSONObject toJSON()
        {
            JSONObject obj = new JSONObject();
            obj.set("g", childGroups);
            obj.set("o", childObjects);

            if (bakeGroup)
            {
                obj.set("b", 1);
            }

            if (hideOnDay > 0)
            {
                obj.set("hod", hideOnDay);
            }

            if (blackUntilDay > 0)
            {
                obj.set("bud", blackUntilDay);
            }

            if (statesGroupId != null)
            {
                obj.set("sgi", statesGroupId);
            }

            if (stateIcons != null)
            {
                obj.set("si", saveJSONDictionary(stateIcons));
            }

            if (isConditionalGroup && visibleInStates != null && visibleInStates.Count > 0)
            {
                var arr = new JSONArray();
                foreach (var kvp in visibleInStates)
                {
                    var ob = new List<object>();
                    ob.Add(kvp.Key);
                    ob.Add((int) kvp.Value);
                    arr.root.Add(ob);
                }

                obj.set("vis", arr);
            }

            return obj;
        }

        /// <summary>
        /// Deep-copies the child tree by cloning every child group and object, but shares the
        /// stateIcons and visibleInStates dictionaries with the source. groupTransform, parent,
        /// currentState and the timer are not copied. rebuildReferences then fills the derived
        /// lists on the new instance, whose children already built their own lists while being
        /// cloned.
        /// </summary>
        public SerGroup clone()
        {
            var ret = new SerGroup();
            foreach (var g in this.childGroups)
            {
                ret.childGroups.Add(g.clone());
            }

            foreach (var o in this.childObjects)
            {
                ret.childObjects.Add(o.clone());
            }

            ret.statesGroupId = this.statesGroupId;
            ret.isConditionalGroup = this.isConditionalGroup;
            ret.stateIcons = this.stateIcons;
            ret.visibleInStates = this.visibleInStates;
            ret.blackUntilDay = this.blackUntilDay;
            ret.hideOnDay = this.hideOnDay;
            ret.bakeGroup = this.bakeGroup;
            ret.rebuildReferences();

            return ret;
        }

        /// <summary>
        /// Links children to this group and gathers the derived lists bottom-up. It relies on each
        /// child group having already run its own rebuildReferences, so appending a child's lists
        /// pulls in that child's whole subtree. A child group goes into stateGroups, after its own
        /// nested state groups, when it owns states or is conditional. The lists are appended to
        /// without clearing, so running it a second time on the same instance would add every entry
        /// again.
        /// </summary>
        private void rebuildReferences()
        {
            foreach (var sub_group in childGroups)
            {
                sub_group.parent = this;

                if (sub_group.stateGroups != null && sub_group.stateGroups.Count > 0)
                {
                    if (stateGroups == null)
                    {
                        stateGroups = new List<SerGroup>();
                    }

                    stateGroups.AddRange(sub_group.stateGroups);
                }

                if (sub_group.statesGroupId != null || sub_group.isConditionalGroup)
                {
                    if (stateGroups == null)
                    {
                        stateGroups = new List<SerGroup>();
                    }

                    stateGroups.Add(sub_group);
                }

                if (sub_group.idObjects != null && sub_group.idObjects.Count > 0)
                {
                    if (idObjects == null)
                    {
                        idObjects = new List<SerObject>();
                    }

                    idObjects.AddRange(sub_group.idObjects);
                }

                if (sub_group.clickActionObjects != null && sub_group.clickActionObjects.Count > 0)
                {
                    if (clickActionObjects == null)
                    {
                        clickActionObjects = new List<SerObject>();
                    }

                    clickActionObjects.AddRange(sub_group.clickActionObjects);
                }
            }

            // Each object is sorted into the lists separately, so one object can appear in
            // stateObjects, idObjects and clickActionObjects at once.
            foreach (var obj in childObjects)
            {
                obj.parent = this;

                if (obj.states != null)
                {
                    if (stateObjects == null)
                    {
                        stateObjects = new List<SerObject>();
                    }

                    stateObjects.Add(obj);
                }

                if (obj.id != null)
                {
                    if (idObjects == null)
                    {
                        idObjects = new List<SerObject>();
                    }

                    idObjects.Add(obj);
                }

                if (obj.clickAction != null)
                {
                    if (clickActionObjects == null)
                    {
                        clickActionObjects = new List<SerObject>();
                    }

                    clickActionObjects.Add(obj);
                }
            }
        }

        /// <summary>
        /// Children are read and references rebuilt before this group's own keys. This order works
        /// because rebuildReferences reads only the children's fields, which their own fromJSON
        /// calls have already filled.
        /// </summary>
        public override void fromJSON(JSONObject obj)
        {
            childGroups = JSONArray.read<SerGroup>(obj.getArray("g"));
            childObjects = JSONArray.read<SerObject>(obj.getArray("o"));

            rebuildReferences();

            // The key's presence is the flag; its stored value is not read.
            if (obj.hasKey("b"))
            {
                this.bakeGroup = true;
            }

            if (obj.hasKey("sgi"))
            {
                this.statesGroupId = obj.getString("sgi");
            }

            if (obj.hasKey("si"))
            {
                this.stateIcons = readJSONDictionary(obj.getArray("si"));
            }

            // Any "vis" key marks the group as conditional. Each entry is a [state id, style int]
            // pair, and a repeated id keeps the last style.
            if (obj.hasKey("vis"))
            {
                this.isConditionalGroup = true;
                this.visibleInStates = new Dictionary<string, MapVisibilityFolderStyle>();
                var arr = obj.getArray("vis");
                for (int i = 0; i < arr.Count; i++)
                {
                    var ob = arr.getArray(i);
                    var str = ob.getString(0);
                    var flag = (MapVisibilityFolderStyle) ob.getInt(1);
                    this.visibleInStates[str] = flag;
                }
            }

            if (obj.hasKey("hod"))
            {
                this.hideOnDay = obj.getInt("hod");
            }

            if (obj.hasKey("bud"))
            {
                this.blackUntilDay = obj.getInt("bud");
            }
        }

        /// <summary>
        /// Applies a state without changing currentState. A conditional group is drawn through the
        /// world renderer when state_id is a key of visibleInStates, and hidden otherwise. Then
        /// every state object switches its sprite state, and every gathered state group repeats the
        /// same steps.
        /// </summary>
        public void performTransition(string state_id, bool animated,
            IsoTransform.AnimationType animationType, bool redrawMode)
        {
            if (isConditionalGroup)
            {
                if (visibleInStates.ContainsKey(state_id))
                {
                    world.worldRenderer.drawGroup(this, animated, animationType, redrawMode);
                }
                else
                {
                    hideGroup(animated);
                }
            }

            if (stateObjects != null)
            {
                foreach (var obj in stateObjects)
                {
                    obj.transitToState(state_id, animated, animationType);
                }
            }

            if (stateGroups != null)
            {
                foreach (var obj in stateGroups)
                {
                    obj.performTransition(state_id, animated, animationType, redrawMode);
                }
            }
        }

        /// <summary>
        /// Entry point for state changes. It stores the new state and applies it only when it
        /// differs, so passing the current state again does nothing.
        /// </summary>
        public void transitToState(string state_id, bool animated,
            IsoTransform.AnimationType animationType = IsoTransform.AnimationType.Simplified, bool redrawMode = true)
        {
            if (currentState != state_id)
            {
                currentState = state_id;
                performTransition(state_id, animated, animationType, redrawMode);
            }
        }

        /// <summary>
        /// stopAnimations, hideAnimation and showAnimation call each direct child. Child groups
        /// recurse, so every object in the subtree is reached.
        /// </summary>
        private void stopAnimations(bool make_normal)
        {
            foreach (var obj in childGroups)
            {
                obj.stopAnimations(make_normal);
            }

            foreach (var obj in childObjects)
            {
                obj.stopAnimations(make_normal);
            }
        }

        private void hideAnimation()
        {
            foreach (var obj in childGroups)
            {
                obj.hideAnimation();
            }

            foreach (var obj in childObjects)
            {
                obj.hideAnimation();
            }
        }

        private void showAnimation(
            bool redraw = false, IsoTransform.AnimationType animationType = IsoTransform.AnimationType.Simplified)
        {
            foreach (var obj in childGroups)
            {
                obj.showAnimation(redraw, animationType);
            }

            foreach (var obj in childObjects)
            {
                obj.showAnimation(redraw, animationType);
            }
        }

        /// <summary>
        /// Does nothing until the group has a scene transform. Without animation, it stops running
        /// tweens, resets the objects and deactivates the group at once. With animation, it stops
        /// tweens where they are and lets each object's hide tween deactivate that object.
        /// </summary>
        public void hideGroup(bool animated)
        {
            if (groupTransform != null)
            {
                if (!animated)
                {
                    stopAnimations(true);
                    groupTransform.gameObject.SetActive(false);
                }
                else
                {
                    stopAnimations(false);
                    hideAnimation();
                }
            }
        }

        /// <summary>
        /// Mirror of hideGroup. In the animated path, the group object is activated before the
        /// objects' show tweens start, so their nodes sit under an active parent while they scale
        /// in.
        /// </summary>
        public void ensureVisible(bool animated, bool redraw_mode,
            IsoTransform.AnimationType animationType)
        {
            if (groupTransform != null)
            {
                if (!animated)
                {
                    stopAnimations(true);
                    groupTransform.gameObject.SetActive(true);
                }
                else
                {
                    groupTransform.gameObject.SetActive(true);
                    stopAnimations(false);
                    showAnimation(redraw_mode, animationType);
                }
            }
        }

        /// <summary>
        /// Depth-first search that checks this group's direct objects before those of child groups.
        /// With only_visible, it accepts only objects that currently have an objectTransform.
        /// Returns null if nothing matches.
        /// </summary>
        public SerObject getFirstObject(bool only_visible)
        {
            foreach (var obj in childObjects)
            {
                if (obj.objectTransform != null || !only_visible)
                {
                    return obj;
                }
            }

            foreach (var obj in childGroups)
            {
                var ret = obj.getFirstObject(only_visible);
                if (ret != null)
                {
                    return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the iso id from the task's first ChangeStateWithTimer action, or null when the
        /// task has none.
        /// </summary>
        private string getTimerIsoId(SerTask task)
        {
            foreach (var action in task.actions)
            {
                if (action.type == TaskActionType.ChangeStateWithTimer)
                {
                    return action.isoId;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates the timer once and places it above an anchor object. The anchor is the first
        /// visible object, else the first object of any kind, replaced by the task's timer iso
        /// object when the renderer finds one. The task is used only on this first call. Example:
        /// an anchor at (5,0,3) with size.y 2 gives the iso point (5,1.6,3), which is converted to
        /// screen space and lowered by 10 in z. The subtree must hold at least one object for an
        /// anchor to exist.
        /// </summary>
        public BuildingTimer getTimer(SerTask task)
        {
            if (_timer == null)
            {
                _timer = world.worldRenderer.createTimer();
                var position_obj = getFirstObject(true);
                if (position_obj == null)
                {
                    position_obj = getFirstObject(false);
                }

                var timer_iso_id = getTimerIsoId(task);
                if (timer_iso_id != null)
                {
                    var timer_iso_obj = world.worldRenderer.getIsoById(timer_iso_id);
                    if (timer_iso_obj != null)
                    {
                        position_obj = timer_iso_obj;
                    }
                }

                var size = position_obj.size;
                var screenPos = Isometric.IsoToScreen(position_obj.position + Vector3.up * size.y * 0.8f);
                screenPos.z -= 10;
                _timer.transform.position = screenPos;
            }

            return _timer;
        }

        /// <summary>
        /// Does nothing while world UI is not allowed. Otherwise it reuses or creates the timer and
        /// initialises it with the given info on every call.
        /// </summary>
        public void showTimer(TimerInfo info)
        {
            if (world.worldRenderer.worldState.isWorldUIAllowed())
            {
                BuildingTimer ret = getTimer(info.task);
                ret.init(info);
            }
        }

        /// <summary>
        /// Clearing _timer lets the next getTimer create and position a fresh timer.
        /// </summary>
        public void hideTimer()
        {
            if (_timer != null)
            {
                _timer.hideTimer();
                _timer = null;
            }
        }

        /// <summary>
        /// Passes darkening down the subtree only on a change. Each child group compares against
        /// its own flag, so a branch already in the requested state is skipped.
        /// </summary>
        private void setGroupBlack(bool newIsBlack)
        {
            if (this.is_black != newIsBlack)
            {
                this.is_black = newIsBlack;
                foreach (var group in this.childGroups)
                {
                    group.setGroupBlack(newIsBlack);
                }

                foreach (var obj in this.childObjects)
                {
                    obj.setBlack(newIsBlack);
                }
            }
        }

        /// <summary>
        /// Applies this group's day rules, then recurses into child groups, so a child's own rule
        /// runs afterwards and can override what the parent set. Example: on day 3, with parent
        /// blackUntilDay 5 and child blackUntilDay 2, the parent darkens the whole subtree and then
        /// the child resets its branch to normal. A group whose hideOnDay has not yet been reached
        /// is redrawn without animation.
        /// </summary>
        public void setDayId(int day_id)
        {
            if (blackUntilDay != 0)
            {
                if (blackUntilDay > day_id)
                {
                    setGroupBlack(true);
                }
                else
                {
                    setGroupBlack(false);
                }
            }

            if (hideOnDay != 0)
            {
                if (hideOnDay <= day_id)
                {
                    hideGroup(false);
                }
                else
                {
                    world.worldRenderer.drawGroup(this, false, IsoTransform.AnimationType.Simplified, true);
                }
            }

            foreach (var group in childGroups)
            {
                group.setDayId(day_id);
            }
        }
    }
}
