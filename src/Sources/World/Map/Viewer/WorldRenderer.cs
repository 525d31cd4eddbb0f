/*
 * Turns the world map held by WorldHolder into Unity scene objects and keeps the current building
 * selection and its UI panel in step. Drawing works on a clone of the world. Each group becomes an
 * empty GameObject. Each object becomes a sprite with an IsoTransform, plus optional click
 * handlers, sprite animation and a building component. Groups flagged for baking are passed to the
 * baker instead of getting GameObjects. The synchronous path (drawAllWorld) and the coroutine path
 * (getDrawAllWorldLoadingTask) run the same steps in the same order: prepare states, draw the root
 * group, bake, show timers, apply camera borders and day, then init the main hero. A drawn flag
 * stops a second draw until destroyWorld resets it. When a building panel is hidden, the farm
 * level-up route runs unless noLevelUp is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sources.Builder.Factory.Rendering;
using Sources.Builder.Factory;
using Sources.Builder.Orders;
using Sources.Builder.Orders.Rendering;
using Sources.World.Map.Buildings;
using Sources.Builder.Fields.Rendering;
using Sources.Builder.Barn.Rendering;
using Sources.Builder.AnimalHouse.Rendering;
using Sources.Builder.Fields;
using Sources.Builder.FarmLevel.Routes;
using Sources.World.Map.Buildings.UI;
using Sources.World.Map.Entities;
using Sources.World.Map.Heroes.MapObject.EntranceGate;
using Sources.World.Map.Isometry;
using Sources.World.Map.MainCharacters;
using Sources.World.Map.Walking;
using Sources.World.Tasks;
using Sources.World.Tasks.Viewer;
using Sources.Economics.Experience.UI;
using Sources.World.Map.Config;
using Sources.World.Map.Viewer.Backing;
using Sources.World.Map.Viewer.FarmName;
using Sources.World.Map.Viewer.UI;
using Sources.World.Tasks.Entities;
using Routine = System.Collections.IEnumerator;

namespace Sources.World.Map.Viewer
{
    public class WorldRenderer : MonoBehaviour
    {
        /// <summary>
        /// When true, hiding the building UI in setActiveBuilding returns before
        /// FarmLevelUpRoute.route is called.
        /// </summary>
        [System.NonSerialized] public bool noLevelUp;
        /// <summary>
        /// -1 means no day has been applied yet. setDayId only acts when the value changes, so
        /// destroyWorld resets this to -1 to make the next finishWorldDrawing apply the current day
        /// again, as long as that day id is not -1.
        /// </summary>
        private int day_id = -1;
        private IWorldStateInfo worldStatePrivate;
        /// <summary>
        /// Set only after a world has been fully drawn. Both draw paths return early while it is
        /// true, and destroyWorld clears it.
        /// </summary>
        private bool drawn;

        /// <summary>
        /// The cloned world currently on screen. prepareToDrawWorld assigns it and destroyWorld
        /// sets it to null. setDayId, showTimer, getStateGroup and getIsoInfoById all read it, so
        /// they need a drawn world.
        /// </summary>
        public SerWorld world;

        [NonSerialized] public List<BuildingBase> renderedBuildings = new List<BuildingBase>();

        /// <summary>
        /// Changed only through setActiveBuilding, which also toggles the building's selection
        /// highlight.
        /// </summary>
        public BuildingBase activeBuilding { get; private set; }
        public BuildingUI activeBuildingUI { get; private set; }

        public TasksActionViewer actionViewer;

        [Header("World UI Prefabs")]
        public GameObject prefabBuildingTimer;

        public GameObject prefabEditingArrow;
        public GameObject prefabFarmNameLabel;

        [Header("Builder UI Prefabs")]
        public GameObject prefabFieldStartGrowing;

        public GameObject prefabFieldGather;
        public GameObject prefabFieldSpeedUp;
        public GameObject prefabBuilderTutorial;

        [Header("References")]
        public UIPanel worldUIRoot;

        public IsoInput input;
        public IsoBacking baker;

        [Header("References UI")]
        public BuildingUIPanel builderUiRoot;

        public ExperienceFlyAnimation experienceAnimation;

        public Signal<bool> signalHideSceneUI = new Signal<bool>();

        /// <summary>
        /// The setter reads areClicksAllowed from the new state at assignment time, so a null value
        /// throws. drawObject reads that flag when it creates each object, so objects drawn before
        /// a state change keep their old collider and click setup.
        /// </summary>
        public IWorldStateInfo worldState
        {
            get { return worldStatePrivate; }
            set
            {
                worldStatePrivate = value;

                areClicksAllowed = worldStatePrivate.areClicksAllowed();
            }
        }

        /// <summary>
        /// Read once per object in drawObject. When false, new objects get NoCollider and no
        /// ClickAction or touch handlers.
        /// </summary>
        public bool areClicksAllowed = true;

        /// <summary>
        /// Filled by drawObject under clickAction.autoId when that id is above zero. If a later
        /// object uses the same id, it overwrites the earlier entry.
        /// </summary>
        public readonly Dictionary<int, SerObject> drawnClickActionObjects = new Dictionary<int, SerObject>();

        /// <summary>
        /// Returns null for an unknown id, because TryGetValue leaves the out value at its default.
        /// </summary>
        public SerObject getDrawnClickActionObject(int id)
        {
            SerObject serObject = null;
            drawnClickActionObjects.TryGetValue(id, out serObject);

            return serObject;
        }

        /// <summary>
        /// Created lazily by the heroesController property and released by destroyHeroes.
        /// </summary>
        private WorldHerosController _heroesController;

        /// <summary>
        /// Works in two stages. First it moves the selection highlight, then it shows, refreshes or
        /// hides the UI panel. Passing null or BuildingUIType.None hides any panel. For example,
        /// onUnhandledClick calls this as (null, None).
        /// </summary>
        public void setActiveBuilding(BuildingBase newActiveBuilding, BuildingUIType newBuildingUIType)
        {
            // Reference comparison. Passing the building that is already active leaves the
            // selection alone and goes straight to the UI stage.
            if (newActiveBuilding != activeBuilding)
            {
                if (activeBuilding != null)
                {
                    activeBuilding.setBuildingSelection(false);
                    activeBuilding = null;
                }

                if (newActiveBuilding != null)
                {
                    newActiveBuilding.setBuildingSelection(true);
                    activeBuilding = newActiveBuilding;
                }
            }

            // The hide branch does something only while a panel is shown. Repeated unhandled
            // clicks with no panel open therefore neither re-send the signal nor re-run the
            // level-up route.
            if (activeBuilding == null || newBuildingUIType == BuildingUIType.None)
            {
                if (activeBuildingUI != null)
                {
                    activeBuildingUI.hide();
                    activeBuildingUI = null;
                    signalHideSceneUI.Invoke(false);

                    // _level_up_
                    if (noLevelUp)
                    {
                        return;
                    }

                    // The level-up check runs each time a building panel closes. It gets an empty
                    // completion callback.
                    FarmLevelUpRoute.route(GameScene.activeScene, () => { });
                }
            }
            else if (activeBuilding != null)
            {
                // Asking again for the type already shown refreshes the existing panel instead of
                // recreating it.
                if (activeBuildingUI != null && activeBuildingUI.getType() == newBuildingUIType)
                {
                    activeBuildingUI.refresh();
                }
                else
                {
                    // signalHideSceneUI(true) fires only when going from no panel to a panel. When
                    // switching between types, the old panel is hidden and the signal is not sent
                    // again.
                    if (activeBuildingUI == null)
                    {
                        signalHideSceneUI.Invoke(true);
                    }
                    else
                    {
                        activeBuildingUI.hide();
                        activeBuildingUI = null;
                    }

                    // createBuildingUI may return null. In that case no panel is shown and
                    // activeBuildingUI stays null.
                    activeBuildingUI = createBuildingUI(newBuildingUIType);

                    if (activeBuildingUI != null)
                    {
                        activeBuildingUI.show();
                    }
                }
            }
        }

        /// <summary>
        /// Opening a window deselects the building and closes its panel, just as a click on empty
        /// ground does.
        /// </summary>
        public void onWindowOpened()
        {
            onUnhandledClick();
        }

        /// <summary>
        /// Only the three field UI types have prefabs. Any other type yields null, and
        /// createBuildingUI then logs a warning and returns null.
        /// </summary>
        private GameObject getBuilderUiPrefab(BuildingUIType type)
        {
            switch (type)
            {
                case BuildingUIType.FieldStartGrowing:
                    return prefabFieldStartGrowing;
                case BuildingUIType.FieldGather:
                    return prefabFieldGather;
                case BuildingUIType.FieldSpeedUp:
                    return prefabFieldSpeedUp;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Instantiates the prefab for the type under builderUiRoot and sets its depth to one above
        /// the root panel so it draws on top. It returns null if the root, the prefab or the
        /// BuildingUI component is missing.
        /// </summary>
        private BuildingUI createBuildingUI(BuildingUIType type)
        {
            if (builderUiRoot == null)
            {
                Debug.LogWarning("builderUiRoot is missing");
                return null;
            }

            GameObject prefab = getBuilderUiPrefab(type);
            if (prefab == null)
            {
                Debug.LogWarning("The prefab is not selected for type " + type);
                return null;
            }

            GameObject ui_child = NGUITools.AddChild(builderUiRoot.gameObject, prefab);

            BuildingUI widget = ui_child.GetComponent<BuildingUI>();
            if (widget == null)
            {
                Debug.LogWarning("The widget is missing in UI of type " + type);
                // The instance without a BuildingUI is removed. widget is still null here, so the
                // caller receives null.
                Destroy(ui_child);
            }
            else
            {
                widget.worldRenderer = this;
                widget.parentPanel = builderUiRoot;
                widget.setDepth(builderUiRoot.depth + 1);
            }

            return widget;
        }

        private void onUnhandledClick()
        {
            setActiveBuilding(null, BuildingUIType.None);
        }

        /// <summary>
        /// Synchronous draw. If WorldHolder has no world, nothing happens and drawn stays false, so
        /// a later call can try again.
        /// </summary>
        public void drawAllWorld(List<CompletedTask> tasks)
        {
            if (drawn)
            {
                return;
            }

            SerWorld newWorld = WorldHolder.Instance.world;

            if (newWorld != null)
            {
                newWorld = newWorld.clone();

                drawWorld(newWorld, tasks);

                // The heroesController property creates and inits the controller on first access.
                // Then the main hero is initialised once the map is drawn.
                heroesController.initMainHero();
                drawn = true;
            }
        }

        /// <summary>
        /// Assigns worldState first because its setter updates areClicksAllowed, which drawObject
        /// uses, and because the coroutine reads completed tasks from it.
        /// </summary>
        public LoadingTask getDrawAllWorldLoadingTask(IWorldStateInfo newWorldState)
        {
            worldState = newWorldState;
            return new LoadingTaskCoroutineSimple(drawAllWorldAsync, this);
        }

        private Routine drawAllWorldAsync(CallbackPercents percents)
        {
            yield return LoadingTimer.getPauseBreak();

            // Divides overall progress into three ranges: 0-5 for cloning, 5-90 for drawing groups
            // and 90-100 for hero setup.
            var percentsCloneWorld = LoadingTaskList.createModifiedPercent(percents, 0, 5);
            var percentsDrawWorld = LoadingTaskList.createModifiedPercent(percents, 5, 90);
            var percentsInitHeroes = LoadingTaskList.createModifiedPercent(percents, 90, 100);

            // Read before the drawn check, so worldState must already be set, as
            // getDrawAllWorldLoadingTask does.
            List<CompletedTask> tasks = worldState.getCompletedTasks();

            // A world that is already drawn is not redrawn. The task simply reports completion.
            if (drawn)
            {
                percents(100);
                yield break;
            }

            SerWorld newWorld = WorldHolder.Instance.world;

            // Yields a pause break only when LoadingTimer says the time slice is used up. This
            // spreads the work over several frames without pausing after every step.
            if (LoadingTimer.isTimeForPause())
            {
                yield return LoadingTimer.getPauseBreak();
            }

            if (newWorld != null)
            {
                newWorld = newWorld.clone();

                percentsCloneWorld(100);

                if (LoadingTimer.isTimeForPause())
                {
                    yield return LoadingTimer.getPauseBreak();
                }

                // drawGroupAsync may never report 100, for example when the root is baked or
                // already has a transform. That is why percentsDrawWorld is forced to 100
                // afterwards.
                yield return drawWorldAsync(newWorld, tasks, percentsDrawWorld);

                percentsDrawWorld(100);

                if (LoadingTimer.isTimeForPause())
                {
                    yield return LoadingTimer.getPauseBreak();
                }

                heroesController.initMainHero();
                percentsInitHeroes(100);

                if (LoadingTimer.isTimeForPause())
                {
                    yield return LoadingTimer.getPauseBreak();
                }

                // Set only at the very end, so a draw that stops part way leaves it false.
                drawn = true;
            }

            // Reached even when WorldHolder has no world, so the loading task still completes.
            percents(100);
        }

        /// <summary>
        /// Tears down the drawn map only if one exists. The heroes are destroyed in either case.
        /// </summary>
        public void destroyWorld()
        {
            if (drawn)
            {
                // Clears the camera follow target before the world root, and with it any followed
                // transform, is destroyed.
                input.followTransform(null);

                Destroy(world.root.groupTransform.gameObject);

                drawn = false;
                world = null;
                day_id = -1;

                baker.Destroy();

                // Removes every timer, editing arrow and farm-name label created under worldUIRoot
                // by createTimer, createEditingArrow and createFarmNameLabel.
                NGUITools.DestroyChildren(worldUIRoot.transform);
            }

            destroyHeroes();
        }

        /// <summary>
        /// Destroys the input object, the world UI root and this renderer's GameObject. It does not
        /// reset drawn, world or day_id.
        /// </summary>
        public void destroyCompletely()
        {
            Destroy(input.gameObject);
            Destroy(worldUIRoot.gameObject);
            Destroy(gameObject);

            destroyHeroes();
        }

        /// <summary>
        /// True after a heroes controller has been destroyed. Each draw resets it to false at its
        /// start.
        /// </summary>
        private bool internalDestroyed;

        /// <summary>
        /// Marks the renderer destroyed only if a controller existed. If heroes were never created,
        /// isDestroyed stays false.
        /// </summary>
        private void destroyHeroes()
        {
            if (_heroesController != null)
            {
                _heroesController.destroy();
                _heroesController = null;
                internalDestroyed = true;
            }
        }

        public bool isDestroyed
        {
            get { return internalDestroyed; }
        }

        /// <summary>
        /// Counters used only for naming generated GameObjects ("group_N", "iso_N"). Both are reset
        /// at the start of every draw.
        /// </summary>
        private int group_id;
        private int object_id;

        /// <summary>
        /// Lazily creates and inits the controller. After destroyHeroes, the next access builds a
        /// fresh one.
        /// </summary>
        public WorldHerosController heroesController
        {
            get
            {
                if (_heroesController == null)
                {
                    _heroesController = new WorldHerosController(this);
                    _heroesController.init();
                }

                return _heroesController;
            }
        }

        /// <summary>
        /// Binds the new world to this renderer and transform. It then computes each state group's
        /// state and the hero spawn points from the completed tasks. This must run before drawing,
        /// because conditional groups check their parent's currentState.
        /// </summary>
        private void prepareToDrawWorld(SerWorld newWorld, List<CompletedTask> tasks)
        {
            group_id = 0;
            object_id = 0;

            // remember world data
            world = newWorld;
            newWorld.worldTransform = transform;
            newWorld.worldRenderer = this;

            // update world state
            newWorld.worldState = WorldHolder.Instance.getWorldState(tasks);

            // build hero spawn points
            newWorld.heroSpawningPoints = WorldHolder.Instance.getHeroSpawningPoints(tasks, worldState);

            foreach (var stateGroup in newWorld.stateGroups)
            {
                var id = stateGroup.Key;
                var group = stateGroup.Value;

                // Groups whose id has no entry in the computed state keep whatever currentState
                // they already had.
                if (newWorld.worldState.ContainsKey(id))
                {
                    group.currentState = newWorld.worldState[id];
                }
            }
        }

        /// <summary>
        /// showTimer goes through getStateGroup, which draws the target group and any missing
        /// ancestors before the timer is shown.
        /// </summary>
        private void drawTimers(List<CompletedTask> tasks)
        {
            // build timers
            Dictionary<string, TimerInfo> timers = WorldHolder.Instance.getTimerGroups(tasks);
            foreach (var pair in timers)
            {
                showTimer(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// setDayId only pushes the day to the root group and the input when it differs from the
        /// stored day_id.
        /// </summary>
        private void finishWorldDrawing(SerWorld newWorld)
        {
            input.setCameraBorders(newWorld.cameraBorder);
            setDayId(TaskManager.Instance.getCurrentDayId());
        }

        /// <summary>
        /// Drawing order matters. bakeWorld runs after the whole tree, so every bakeIsoObject call
        /// from drawBakedGroup comes before finishBaking. Timers come after, because showTimer may
        /// draw further groups.
        /// </summary>
        private void drawWorld(SerWorld newWorld, List<CompletedTask> tasks)
        {
            internalDestroyed = false;
            prepareToDrawWorld(newWorld, tasks);
            drawGroup(newWorld.root,
                false,
                IsoTransform.AnimationType.Simplified);

            bakeWorld();
            drawTimers(tasks);
            finishWorldDrawing(newWorld);
        }

        /// <summary>
        /// Same steps and order as drawWorld, with optional pause breaks between them and progress
        /// reported while the group tree is drawn.
        /// </summary>
        private Routine drawWorldAsync(SerWorld newWorld, List<CompletedTask> tasks, CallbackPercents percents)
        {
            if (LoadingTimer.isTimeForPause())
            {
                yield return LoadingTimer.getPauseBreak();
            }

            internalDestroyed = false;
            prepareToDrawWorld(newWorld, tasks);

            if (LoadingTimer.isTimeForPause())
            {
                yield return LoadingTimer.getPauseBreak();
            }

            yield return drawGroupAsync(newWorld.root,
                percents,
                false);

            if (LoadingTimer.isTimeForPause())
            {
                yield return LoadingTimer.getPauseBreak();
            }

            bakeWorld();

            if (LoadingTimer.isTimeForPause())
            {
                yield return LoadingTimer.getPauseBreak();
            }

            drawTimers(tasks);

            if (LoadingTimer.isTimeForPause())
            {
                yield return LoadingTimer.getPauseBreak();
            }

            finishWorldDrawing(newWorld);

            if (LoadingTimer.isTimeForPause())
            {
                yield return LoadingTimer.getPauseBreak();
            }
        }

        private void bakeWorld()
        {
            baker.finishBaking();
        }

        /// <summary>
        /// Also subscribed to TaskManager's new-day signal while enabled. For example, with day_id
        /// 3, passing 3 does nothing, while passing 4 updates the root group and the input.
        /// </summary>
        public void setDayId(int newDayId)
        {
            if (day_id != newDayId)
            {
                day_id = newDayId;
                world.root.setDayId(day_id);

                input.setDay(day_id);
            }
        }

        /// <summary>
        /// Resolves the group through world.worldRenderer, which prepareToDrawWorld set to this
        /// renderer. An unknown group id shows nothing.
        /// </summary>
        public void showTimer(string showAtGroupId, TimerInfo info)
        {
            var group = world.worldRenderer.getStateGroup(showAtGroupId);
            if (group != null)
            {
                group.showTimer(info);
            }
        }

        /// <summary>
        /// Recursively hands every object of a baked group and its sub-groups to the baker.
        /// isBakedDrawn is set before recursing, so each group is baked at most once.
        /// </summary>
        private void drawBakedGroup(SerGroup group)
        {
            if (group.isBakedDrawn)
                return;

            group.isBakedDrawn = true;

            foreach (var child_group in group.childGroups)
            {
                drawBakedGroup(child_group);
            }

            foreach (var child_object in group.childObjects)
            {
                baker.bakeIsoObject(child_object);
            }
        }

        /// <summary>
        /// Returns true only when a new GameObject was created for the group, which tells the
        /// caller to draw its children and objects. Baked groups, groups that already exist (which
        /// are just made visible), and conditional groups hidden in their parent's current state
        /// all return false.
        /// </summary>
        private bool drawInternalPartOfGroup(SerGroup group,
                                             bool animated,
                                             IsoTransform.AnimationType animationType = IsoTransform.AnimationType.Simplified,
                                             bool redrawMode = true)
        {
            if (group.bakeGroup)
            {
                drawBakedGroup(group);
                return false;
            }

            if (group.groupTransform != null)
            {
                group.ensureVisible(animated, redrawMode, animationType);
                return false;
            }


            // A conditional group is skipped when its parent has a state that is not in
            // visibleInStates. If the parent state is null, the group is drawn.
            if (group.isConditionalGroup)
            {
                var parentState = group.parent.currentState;
                if (parentState != null)
                {
                    if (!group.visibleInStates.ContainsKey(parentState))
                        return false;
                }
            }


            // If the parent has no transform yet, the parent chain is drawn first without
            // animation, so a deep group can be drawn on its own.
            if (group.parentTransform == null)
            {
                drawGroup(group.parent,
                    animated,
                    IsoTransform.AnimationType.Simplified);
            }

            var parentTransform = group.parentTransform;

            var groupGo = new GameObject();
            // State groups are named by their states id. Other groups get sequential names, so the
            // first two unnamed groups become group_0 and group_1.
            if (group.statesGroupId != null)
                groupGo.name = group.statesGroupId;
            else
                groupGo.name = "group_" + group_id++;

            var groupTransform = groupGo.transform;
            // Assigning transform.parent keeps the world position, so the group is placed at the
            // world origin.
            groupTransform.position = Vector3.zero;
            groupTransform.parent = parentTransform;

            group.groupTransform = groupTransform;

            return true;
        }

        private void drawGroupChildObjects(SerGroup group)
        {
            foreach (var obj in group.childObjects)
            {
                drawObject(obj);
            }
        }

        private void finishGroupDrawing(SerGroup group,
                                        bool animated,
                                        IsoTransform.AnimationType animationType = IsoTransform.AnimationType.Simplified)
        {
            group.ensureVisible(animated,
                false,
                animationType);
        }

        /// <summary>
        /// Public recursive entry point. Child groups are always drawn without animation. Only this
        /// group's own ensureVisible call uses the requested animation.
        /// </summary>
        public void drawGroup(SerGroup group,
                              bool animated = false,
                              IsoTransform.AnimationType animationType = IsoTransform.AnimationType.Simplified,
                              bool redrawMode = true)
        {
            bool needToDrawMore = drawInternalPartOfGroup(group, animated, animationType, redrawMode);
            if (needToDrawMore)
            { 
                foreach (var child_group in group.childGroups)
                {
                    drawGroup(child_group, false, 
                              IsoTransform.AnimationType.Simplified);
                }

                drawGroupChildObjects(group);
                finishGroupDrawing(group, animated, animationType);
            }
        }

        /// <summary>
        /// Coroutine version of drawGroup. It shares out the given progress range between child
        /// groups and draws each child's objects after all its sub-groups.
        /// </summary>
        private Routine drawGroupAsync(SerGroup group,
                                       CallbackPercents percent,
                                       bool animated = false)
        {
            bool continueDrawing = drawInternalPartOfGroup(group, animated, IsoTransform.AnimationType.Simplified, true);
            if (continueDrawing)
            {
                if (group.childGroups.Count > 0)
                {
                    int totalGroups = group.childGroups.Count;
                    // With rounding, 3 children get about 33.3 each, which gives the sub-ranges
                    // 0-33, 33-67 and 67-100.
                    float percentsPerGroup = 100f / totalGroups;

                    for (int i = 0; i < totalGroups; ++i)
                    {
                        var percentsGroup = LoadingTaskList.createModifiedPercent(percent,
                            Mathf.RoundToInt(percentsPerGroup * i),
                            Mathf.RoundToInt(percentsPerGroup * (i + 1)));
                        var ch_g = group.childGroups[i];

                        var childRoutine = drawGroupAsync(ch_g, percentsGroup, false);
                        // Steps the child routine by hand with MoveNext and discards what it
                        // yields. This routine yields its own pause break only when the timer asks
                        // for one, checking before every step, including the first.
                        do
                        {
                            if (LoadingTimer.isTimeForPause())
                            {
                                yield return LoadingTimer.getPauseBreak();
                            }
                        } while (childRoutine.MoveNext());
                    }
                }
                else
                {
                    // A group with no child groups reports its whole range as done at once.
                    percent(100);
                }

                drawGroupChildObjects(group);
                finishGroupDrawing(group, animated);
            }
        }

        /// <summary>
        /// Adds MapSpriteStates lazily to the object's GameObject and links it to the object's
        /// sprite animation. It returns null while the object has no transform.
        /// </summary>
        public MapSpriteStates getStateSwitcher(SerObject obj)
        {
            if (obj.statesSwitcher == null)
            {
                if (obj.objectTransform != null)
                {
                    obj.statesSwitcher = NGUITools.AddMissingComponent<MapSpriteStates>(obj.objectTransform.gameObject);
                    obj.statesSwitcher.spriteAnimation = obj.spriteAnimationRenderer;
                }
            }

            return obj.statesSwitcher;
        }

        /// <summary>
        /// Builds one map object: a named GameObject under its group, with IsoTransform,
        /// SpriteRenderer and optional click, animation and building components. Objects that
        /// already exist or were baked are skipped.
        /// </summary>
        private void drawObject(SerObject iso)
        {
            if (iso.objectTransform != null || iso.bakedNode != null)
            {
                return;
            }

            // Draws the parent group first if it has no transform yet, so the object has something
            // to attach to.
            if (iso.parent.groupTransform == null)
            {
                drawGroup(iso.parent,
                    false,
                    IsoTransform.AnimationType.Simplified);
            }

            var parentTransform = iso.parent.groupTransform;

            var isoGo = new GameObject();

            isoGo.name = "iso_" + object_id++;

            var trans = isoGo.transform;
            trans.parent = parentTransform;

            var iso_t = isoGo.gameObject.AddComponent<IsoTransform>();
            iso_t.sortingAnchor = iso.sortingAnchor;
            iso_t.sortingConstant = iso.sortingConstant;

            if (areClicksAllowed)
                iso_t.colliderType = iso.colliderType;
            else
                iso_t.colliderType = IsoTransform.ColliderType.NoCollider;


            var spriteRenderer = isoGo.AddComponent<SpriteRenderer>();
            //sprite acquiring
            spriteRenderer.sprite = MapConfig.Instance.mapSprites.getValue(iso.getCurrentSpriteName());

            if (iso.flipX)
                spriteRenderer.flipX = true;

            if (iso.flipY)
                spriteRenderer.flipY = true;


            iso_t.sprite = spriteRenderer;
            iso_t.Position = iso.position;
            iso_t.Size = iso.size;

            // The collider is built after the sprite, position and size are set, so it matches
            // them. Objects without a collider skip this step.
            if (iso_t.colliderType != IsoTransform.ColliderType.NoCollider)
            {
                iso_t.updateCollider();
            }

            iso.objectTransform = iso_t;

            // Copies the click configuration onto a ClickAction and routes clicks to the heroes
            // controller. The long-click and touch handlers capture this object's SerObject.
            if (iso.clickAction != null && areClicksAllowed)
            {
                var myClickAction = isoGo.AddComponent<ClickAction>();
                myClickAction.defaultAnimationAction = iso.clickAction.defaultAnimationAction;
                myClickAction.customAnimationAction = iso.clickAction.customAnimationAction;
                myClickAction.clickSound.ID = iso.clickAction.clickSound;
                myClickAction.clickParticleSystem.ID = iso.clickAction.clickParticleSystem;
                myClickAction.clickHandler = heroesController.onObjectClick;
                myClickAction.myObj = iso;
                iso_t.clickActionCache = myClickAction;
                iso_t.longClickHandler = (IsoTransform clicked_tr) =>
                {
                    return onLongClick(iso, clicked_tr);
                };

                iso_t.touchStartHandler = (IsoTransform clicked_tr) =>
                {
                    return onTouchStart(iso, clicked_tr);
                };
                iso_t.touchEndHandler = (IsoTransform clicked_tr) =>
                {
                    return onTouchEnd(iso, clicked_tr);
                };


                // Only ids above zero are registered, so objects with autoId 0 cannot be found by
                // getDrawnClickActionObject.
                if (iso.clickAction.autoId > 0)
                {
                    drawnClickActionObjects[iso.clickAction.autoId] = iso;
                }
            }

            if (iso.spriteAnimation != null)
            {
                iso.spriteAnimationRenderer = iso_t.gameObject.AddComponent<MapSpriteAnimation>();
                iso.spriteAnimationRenderer.FPS = iso.spriteAnimation.FPS;
                iso.spriteAnimationRenderer.visibleInStates = iso.spriteAnimation.states;

                iso.spriteAnimationRenderer.sprites = iso.spriteAnimation.getSpritesList();

                // The animation is switched to a state only when the object currently has one.
                var state = iso.getCurrentState();
                if (state != null)
                {
                    iso.spriteAnimationRenderer.setState(state);
                }
            }

            // Attaches the building component that matches the building type. Types not listed
            // here get no component.
            if (iso.building != null)
            {
                if (iso.building.type == MapBuildingType.Field)
                {
                    BuildingBase.attachBuilding<FieldBuilding>(iso);
                }
                else if (iso.building.type == MapBuildingType.Barn)
                {
                    BuildingBase.attachBuilding<BarnBuilding>(iso);
                }
                else if (iso.building.type == MapBuildingType.Factory)
                {
                    BuildingBase.attachBuilding<FactoryBuilding>(iso);
                }
                else if (iso.building.type == MapBuildingType.AnimalHouse)
                {
                    BuildingBase.attachBuilding<AnimalHouseBuilding>(iso);
                }
                else if (iso.building.type == MapBuildingType.Orders)
                {
                    BuildingBase.attachBuilding<OrdersBuilding>(iso);
                }
                else if (iso.building.type == MapBuildingType.OrdersCar)
                {
                    BuildingBase.attachBuilding<OrdersCarBuilding>(iso);
                }
                else if (iso.building.type == MapBuildingType.GrowUpEventBuilding)
                {
                    BuildingBase.attachBuilding<GrowUpEventBuilding>(iso);
                }
                else if (iso.building.type == MapBuildingType.FarmName)
                {
                    BuildingBase.attachBuilding<FarmNameBuilding>(iso);
                }
                else if (iso.building.type == MapBuildingType.EntranceGate)
                {
                    BuildingBase.attachBuilding<EntranceGateBuilding>(iso);
                }
            }
        }

        /// <summary>
        /// Opens the change-variation viewer when TaskManager has such a task for this object, and
        /// returns whether it did.
        /// </summary>
        private bool onLongClick(SerObject obj, IsoTransform tr)
        {
            SerTask task = TaskManager.Instance.getChangeVariationTask(obj);
            if (task != null)
            {
                actionViewer.showChangeVariationForTask(task, () => { });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows the editing arrow only on objects that have a change-variation task. Touch end
        /// always removes it and returns false.
        /// </summary>
        private bool onTouchStart(SerObject obj, IsoTransform tr)
        {
            var task = TaskManager.Instance.getChangeVariationTask(obj);
            if (task != null)
            {
                obj.createEditingArrow();
                return true;
            }

            return false;
        }

        private bool onTouchEnd(SerObject obj, IsoTransform tr)
        {
            obj.removeEditingArrow();
            return false;
        }


        /// <summary>
        /// Timer, arrow and label instances are parented to worldUIRoot, so destroyWorld removes
        /// them with the rest of the world UI.
        /// </summary>
        public BuildingTimer createTimer()
        {
            var buildingTimerUiObject = NGUITools.AddChild(worldUIRoot.gameObject, prefabBuildingTimer);
            return buildingTimerUiObject.GetComponent<BuildingTimer>();
        }

        public EditingArrow createEditingArrow()
        {
            var obj = NGUITools.AddChild(worldUIRoot.gameObject, prefabEditingArrow);
            return obj.GetComponent<EditingArrow>();
        }

        public UILabel createFarmNameLabel()
        {
            var obj = NGUITools.AddChild(worldUIRoot.gameObject, prefabFarmNameLabel);
            return obj.GetComponent<UILabel>();
        }

        /// <summary>
        /// Returns the same as getIsoInfoById.
        /// </summary>
        public SerObject getIsoById(string id) 
        {
            SerObject info = getIsoInfoById(id);

            return info;
        }

        /// <summary>
        /// Returns null for an unknown id. It reads the current world, so it needs a drawn world.
        /// </summary>
        public SerObject getIsoInfoById(string id)
        {
            if (world.idObjects.ContainsKey(id))
            {
                SerObject info = world.idObjects[id];
                return info;
            }

            return null;
        }

        /// <summary>
        /// Draws the group, and any missing ancestors, as a side effect before returning it.
        /// Unknown ids return null.
        /// </summary>
        public SerGroup getStateGroup(string id)
        {
            if (world.stateGroups.ContainsKey(id))
            {
                SerGroup group = world.stateGroups[id];
                drawGroup(group);
                return group;
            }

            return null;
        }

        /// <summary>
        /// Clicks that no map object handles deselect the active building.
        /// </summary>
        private void Start()
        {
            input.signalUnhadledClick.AddListener(onUnhandledClick);
        }

        /// <summary>
        /// The new-day subscription is paired with OnDisable, so a disabled renderer does not react
        /// to day changes.
        /// </summary>
        private void OnEnable()
        {
            TaskManager.Instance.signalOnNewDay.AddListener(setDayId);
        }

        private void OnDisable()
        {
            TaskManager.Instance.signalOnNewDay.RemoveListener(setDayId);
        }
    }
}
