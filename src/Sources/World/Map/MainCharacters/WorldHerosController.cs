// Creates the farm's 3D heroes at their spawning points (from MapConfig's hero prefabs), lets a
// tapped map object call the nearest hero able to react, keeps idle heroes busy with their own
// actions or a walk to another track point, and places the butterflies on flowers.
using System.Collections.Generic;
using Sources.World.Map.Butterflies;
using Sources.World.Map.Config;
using Sources.World.Map.Entities;
using Sources.World.Map.Viewer;
using Sources.World.Map.Walking;
using UnityEngine;

namespace Sources.World.Map.MainCharacters
{
    public class WorldHerosController
    {
        /// <summary>
        /// Chance used each second for each eligible hero to start an idle action, and separately
        /// for redirecting the butterflies.
        /// </summary>
        private const float IDLE_ACTION_PROBABILITY = 0.2f;

        /// <summary>
        /// Global switch: while it is set, taps call no hero and driveHeroes does nothing.
        /// </summary>
        public static bool isTurnedOff;

        private readonly WorldRenderer worldRenderer;
        /// <summary>
        /// Heroes by id. createHero returns the stored hero for an id it already knows, so each id
        /// has at most one instance.
        /// </summary>
        private readonly Dictionary<string, Hero3D> heroes = new Dictionary<string, Hero3D>();
        /// <summary>
        /// Heroes driven by a building. Taps, idle driving and hideAllHeroes all skip them.
        /// </summary>
        private readonly HashSet<Hero3D> customControlled = new HashSet<Hero3D>();
        private WorldButterflies butterflies;

        public WorldHerosController(WorldRenderer worldRenderer)
        {
            this.worldRenderer = worldRenderer;
        }

        public void init()
        {
            // driveHeroes runs on each EachSecond signal until destroy removes the listener.
            EachSecond.Instance.signalEachSecond.AddListener(driveHeroes);
        }

        public void destroy()
        {
            EachSecond.Instance.signalEachSecond.RemoveListener(driveHeroes);
            foreach (var hero in heroes.Values)
            {
                // Unity's null check also skips heroes whose objects were already destroyed.
                if (hero != null)
                    Object.Destroy(hero.gameObject);
            }
            heroes.Clear();
            customControlled.Clear();
            if (butterflies != null)
                butterflies.destroyButterflies();
            butterflies = null;
        }

        public WorldRenderer getWorldRenderer()
        {
            return worldRenderer;
        }

        private Hero3D createHero(string heroId, string trackId)
        {
            // Returns null when MapConfig, its hero list or the prefab is missing, or when the
            // prefab has no Hero3D. The graph and input are set before appearAtThePosition. A
            // track id with no vertex still yields a hero, just not placed, and init runs last.
            Hero3D hero;
            if (heroes.TryGetValue(heroId, out hero))
                return hero;
            GameObject prefab;
            MapConfig config = MapConfig.Instance;
            if (config == null || config.heroes == null || !config.heroes.dictionary.TryGetValue(heroId, out prefab) || prefab == null)
                return null;
            hero = Object.Instantiate(prefab, worldRenderer.transform).GetComponent<Hero3D>();
            if (hero == null)
                return null;
            SerWorld world = worldRenderer.world;
            hero.parent = worldRenderer;
            hero.walkContorller.setGraph(world.graph);
            hero.walkContorller.input = worldRenderer.input;
            GraphVertex vertex = world.graph.getVertexByTrackId(trackId);
            if (vertex != null)
                hero.walkContorller.appearAtThePosition(vertex, WalkTargetAction.RotateToCamera);
            hero.init(heroId);
            heroes[heroId] = hero;
            return hero;
        }

        // The heroes of the spawning points and the butterflies, once the world is drawn.
        public void initMainHero()
        {
            SerWorld world = worldRenderer.world;
            if (world == null || world.heroSpawningPoints == null)
                return;
            foreach (var pair in world.heroSpawningPoints)
                createHero(pair.Key, pair.Value);
            if (butterflies == null)
                butterflies = new WorldButterflies(this);
        }

        // A hero that a building drives by itself (the orders car), made on first request.
        public Hero3D getCustomControlledHero(string heroId)
        {
            // The hero id doubles as the track id, so the hero appears at the vertex whose track
            // id equals its own id. A hero that already exists is returned and marked as custom
            // controlled.
            Hero3D hero = createHero(heroId, heroId);
            if (hero != null)
                customControlled.Add(hero);
            return hero;
        }

        public Hero3D getVisibleHero(string heroId)
        {
            Hero3D hero;
            // Null for a null or unknown id, a destroyed hero, or a hero that is temporarily
            // hidden.
            if (heroId != null && heroes.TryGetValue(heroId, out hero) && hero != null && !hero.isTemporaryHidden)
                return hero;
            return null;
        }

        public void hideAllHeroes()
        {
            foreach (var hero in heroes.Values)
            {
                // Building-driven heroes stay visible here, but showAllHeroes unhides every hero.
                if (!customControlled.Contains(hero))
                    hero.hideTemporary();
            }
        }

        public void showAllHeroes()
        {
            foreach (var hero in heroes.Values)
                hero.cancelTemporaryHidden();
        }

        public void onObjectClick(ClickAction action)
        {
            if (isTurnedOff || action.myObj == null)
                return;
            // Picks the hero nearest the tapped object in iso space among the visible, non-custom
            // heroes that accept the category. Because of the strict comparison, a tie keeps the
            // first hero found.
            ClickActionCategory category = action.customAnimationAction;
            Hero3D best = null;
            float bestDistance = float.MaxValue;
            foreach (var hero in heroes.Values)
            {
                if (hero.isTemporaryHidden || customControlled.Contains(hero) || !hero.canReactToAction(category))
                    continue;
                float distance = Vector3.Distance(hero.walkContorller.isoTr.Position, action.myObj.position);
                if (distance < bestDistance)
                {
                    best = hero;
                    bestDistance = distance;
                }
            }
            if (best != null)
                best.onWorldObjectClick(action.myObj, category);
        }

        // After a hero's own animation it is free again for the next idle action.
        public void refreshHeroAction(Hero3D hero)
        {
            // Clears the hero's actions before choosing a new idle action.
            hero.resetActions();
            runIdleAction(hero);
        }

        private void runIdleAction(Hero3D hero)
        {
            // When the hero has its own actions, half the time it performs a random one of them.
            // Otherwise it walks to a random vertex of its track type and ignores the walk result;
            // with no such tracks it does nothing.
            List<string> own = hero.getSelfPerformingActions();
            if (own.Count > 0 && Random.value < 0.5f)
            {
                hero.onSelfAction(own[Random.Range(0, own.Count)]);
                return;
            }
            List<string> tracks = worldRenderer.world.graph.getTrackIdsForType(hero.walkContorller.heroTrack);
            if (tracks.Count > 0)
            {
                GraphVertex vertex = worldRenderer.world.graph.getVertexByTrackId(tracks[Random.Range(0, tracks.Count)]);
                hero.walkContorller.walkToGraphVertex(vertex, WalkTargetAction.Auto, success => { });
            }
        }

        private void driveHeroes()
        {
            if (isTurnedOff || worldRenderer == null || worldRenderer.world == null)
                return;
            foreach (var hero in heroes.Values)
            {
                // Only visible, free, non-walking heroes that are neither held idle nor
                // building-driven are considered. Each one then goes ahead with probability 0.2,
                // because a Random.value above 0.2 skips it.
                if (hero == null || hero.isTemporaryHidden || customControlled.Contains(hero) || hero.isShouldBeIdle()
                    || hero.isBusy() || hero.isWalking() || Random.value > IDLE_ACTION_PROBABILITY)
                    continue;
                runIdleAction(hero);
            }
            if (butterflies != null && Random.value < IDLE_ACTION_PROBABILITY)
                butterflies.giveDirectionsToButterflies();
        }

        public List<SerObject> getButterfliesActionObjects()
        {
            var result = new List<SerObject>();
            // Tappable flower objects whose transform is active; this is the list the butterflies
            // can read.
            List<SerObject> clickable = worldRenderer.world.root.clickActionObjects;
            if (clickable != null)
            {
                foreach (var obj in clickable)
                {
                    if (obj.clickAction.customAnimationAction == ClickActionCategory.Flowers && obj.objectTransform != null
                        && obj.objectTransform.gameObject.activeInHierarchy)
                        result.Add(obj);
                }
            }
            return result;
        }

        /// <summary>
        /// Scales a rect about its centre: (0,0,4,2) with scale 0.5 becomes (1,0.5,2,1).
        /// </summary>
        public static Rect changeRectSize(Rect rect, float scale)
        {
            Vector2 center = rect.center;
            Vector2 size = rect.size * scale;
            return new Rect(center - size * 0.5f, size);
        }
    }
}
