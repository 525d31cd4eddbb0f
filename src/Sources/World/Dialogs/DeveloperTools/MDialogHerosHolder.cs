/*
 * Keeps one MDialogHero per hero id, taken from a prefab dictionary on heroesMap. Start publishes
 * the instance, loads that dictionary and keeps the object alive across scene loads.
 */
using MireRa.DeveloperTools.CustomDictionaries;
using UnityEngine;
using System.Collections.Generic;

namespace Sources.World.Dialogs.DeveloperTools
{
    public class MDialogHerosHolder : MonoBehaviour
    {
        public static MDialogHerosHolder Instance;

        public GameObject heroesMap;

        private Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, MDialogHero> heroes = new Dictionary<string, MDialogHero>();

        /// <summary>
        /// Memoizes every answer, including null for ids missing from cache. A call made before
        /// Start would therefore store null for that id for good.
        /// </summary>
        public MDialogHero getHero(string id)
        {
            if (!heroes.ContainsKey(id))
            {
                MDialogHero hero = null;
                if (cache.ContainsKey(id))
                {
                    GameObject Prefab = cache[id];
                    hero = Prefab.GetComponent<MDialogHero>();
                }
                heroes[id] = hero;
            }
            return heroes[id];
        }

        private void Start()
        {
            Instance = this;
            cache = heroesMap.GetComponent<PrefabDictionaryBuilder_GameObject>().dictionary.dictionary;
            DontDestroyOnLoad(gameObject);
        }
    }
}
