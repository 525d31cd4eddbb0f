/*
 * Keeps between one and three butterflies on the map and assigns them free landing spots. The
 * target count is rolled once in the constructor. Each giveDirectionsToButterflies call first
 * spawns butterflies onto free spots when too few exist, then offers the remaining free spots, in
 * shuffled order, to the butterflies in list order. A spot counts as free when no butterfly's
 * _occupied_spot refers to it, and the candidate spots come from the heroes controller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sources.World.Map.MainCharacters;
using Sources.World.Map.Entities;
using Sources.World.Map.Isometry;
using Sources.World.Map.Config;
using MireRa.DeveloperTools.CustomDictionaries;

namespace Sources.World.Map.Butterflies
{
    public class WorldButterflies
    {
        private readonly WorldHerosController _world_heroes_controller;
        private readonly List<ButterflyController> _butterflies;
        private readonly GameObject _prefab;
        private readonly int _must_be_butterflies;

        private const string BUTTERFLY_ID = "Butterfly";
        private const int MAX_NUMBER_OF_BUTTERFLIES = 3;

        public WorldButterflies(WorldHerosController world_heroes_controller)
        {
            _world_heroes_controller = world_heroes_controller;
            _butterflies = new List<ButterflyController>();
            _prefab = butterflyPrefab();
            _must_be_butterflies = randomButterfliesNumber();
            // The constructor already spawns and directs the first butterflies, so the heroes
            // controller passed in and MapConfig.Instance are used from here on.
            giveDirectionsToButterflies();
        }

        private bool spawnButterfliesIfNecessary(List<SerObject> freeSpots)
        {
            if (!enoughButterflies(freeSpots.Count))
            {
                instantiateButterflies(freeSpots);
                return true;
            }

            return false;
        }

        public void giveDirectionsToButterflies()
        {
            var freeSpots = getFreeSpots();
            // Spawned butterflies claim the spot they appear on, so the list is fetched again to
            // leave those spots out.
            if (spawnButterfliesIfNecessary(freeSpots))
            {
                freeSpots = getFreeSpots();
            }

            // n advances for every butterfly offered a spot, whether or not it accepts;
            // butterflies still flying or resting ignore the offer, and once the spots run out the
            // remaining butterflies get none.
            int n = 0;
            foreach (var butterfly in _butterflies)
            {
                if (n < freeSpots.Count)
                {
                    butterfly.takeDirection(freeSpots[n]);
                    n++;
                }
            }
        }

        public void destroyButterflies()
        {
            foreach (var butterfly in _butterflies)
            {
                UnityEngine.Object.Destroy(butterfly.gameObject);
            }

            _butterflies.Clear();
        }

        private List<SerObject> getFreeSpots()
        {
            var candidates = allSpotsForButterflies();
            // Drops the spots any butterfly holds, then shuffles the rest so that spots are handed
            // out in random order.
            candidates.RemoveAll(spot => !isFreeSpot(spot));
            URandom.shuffleArray(candidates);
            return candidates;
        }

        private bool isFreeSpot(SerObject spot)
        {
            foreach (var butterfly in _butterflies)
            {
                if (butterfly._occupied_spot == spot)
                {
                    return false;
                }
            }

            return true;
        }

        private List<SerObject> allSpotsForButterflies()
        {
            var candidates = _world_heroes_controller.getButterfliesActionObjects();
            return candidates;
        }

        private void instantiateButterflies(List<SerObject> freeSpots)
        {
            // freeSpots.Count is the count from before spawning, so the half-of-spots limit stays
            // fixed during the loop; with no prefab nothing spawns and the loop just runs out.
            foreach (var freeSpot in freeSpots)
            {
                spawnButterfly(freeSpot);
                if (enoughButterflies(freeSpots.Count))
                    return;
            }
        }

        private void spawnButterfly(SerObject ser_object)
        {
            if (_prefab == null)
            {
                return;
            }

            GameObject newButterfly = UnityEngine.Object.Instantiate(_prefab, _world_heroes_controller.getWorldRenderer().transform);
            ButterflyController butterfly = newButterfly.GetComponent<ButterflyController>();
            _butterflies.Add(butterfly);

            butterfly._iso_transform.Position = ser_object.objectTransform.Position;
            butterfly._occupied_spot = ser_object;

            var state = butterfly._animator.GetCurrentAnimatorStateInfo(0);
            // Restarts the current animator state at a random normalized time, so several
            // butterflies do not start their animation on the same frame.
            butterfly._animator.Play(state.fullPathHash, -1, UnityEngine.Random.Range(0f, 1f));
        }

        private bool enoughButterflies(int spotsCount)
        {
            int lack = _must_be_butterflies - _butterflies.Count;
            // Enough means that at least half the free spots (integer division) are in use, or
            // that the target count is reached. Example: a target of 3 with 5 free spots stops
            // after 2 butterflies, because 2 >= 5 / 2; with 0 or 1 free spot, 0 >= 0 holds and
            // nothing spawns.
            if (_butterflies.Count >= spotsCount / 2)
            {
                return true;
            }
            return lack == 0;
        }

        private GameObject butterflyPrefab()
        {
            PrefabDictionaryGameObject pd = MapConfig.Instance.heroes;
            if (!pd.dictionary.ContainsKey(BUTTERFLY_ID))
            {
                Debug.LogError("Butterfly id is wrong");
                // A missing prefab leaves _prefab null, which turns spawnButterfly into a no-op.
                return null;
            }
            return pd.dictionary[BUTTERFLY_ID];
        }

        private int randomButterfliesNumber()
        {
            // Integer Random.Range excludes the upper bound, so this yields 1 to 3.
            return UnityEngine.Random.Range(1, MAX_NUMBER_OF_BUTTERFLIES + 1);
        }
    }
}
