/*
 * Editor components that describe dialogs. MDialog holds a dialog id and its ordered phrases.
 * MDialogHero turns a serialized phrase's emoji and background keys into sprites taken from its
 * prefab dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;
using Sources.World.Tasks.Entities;
using MireRa.DeveloperTools.CustomDictionaries;

namespace Sources.World.Dialogs.DeveloperTools
{
    [DisallowMultipleComponent]
    public class MDialog : MonoBehaviour
    {
        public string id;

        public List<MDialogPhrase> phrases = new List<MDialogPhrase>();
    }

    
    public class MDialogHero : MonoBehaviour
    {
        public PrefabDictionarySprite emojiImages;

        public PrefabDictionarySprite backgroundImages;

        public Sprite defaultImage;

        public string heroName;

        public string mapHeroID;

        public Sprite getSpriteForPhrase(Entities.SerDialogPhrase phrase)
        {
            return getSpriteForPhraseByString(phrase.heroEmoji);
        }

        /// <summary>
        /// Falls back to defaultImage when the key is null, when the emoji dictionary is null, or
        /// when the key is not in it.
        /// </summary>
        public Sprite getSpriteForPhraseByString(string heroEmoji)
        {
            if (heroEmoji != null && 
                emojiImages.dictionary != null && 
                emojiImages.dictionary.ContainsKey(heroEmoji))
            {
                return emojiImages.dictionary[heroEmoji];
            }
            return defaultImage;
        }

        /// <summary>
        /// Unlike the emoji lookup, this has no default: a missing or unknown background key yields
        /// null, which callers must handle.
        /// </summary>
        public Sprite getBackgroundSpriteForPhrase(Entities.SerDialogPhrase phrase)
        {
            if (phrase.heroBackground != null &&
                backgroundImages != null &&
                backgroundImages.dictionary != null &&
                backgroundImages.dictionary.ContainsKey(phrase.heroBackground))
            {
                return backgroundImages.dictionary[phrase.heroBackground];
            }

            return null;
        }
    }
}
