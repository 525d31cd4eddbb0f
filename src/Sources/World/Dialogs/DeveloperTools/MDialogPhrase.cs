/*
 * Inspector component for one dialog line, kept on a GameObject that has an MDialog. It holds the
 * hero chosen from the Map_DialogHeroes dictionary, the emoji and background keys, the side, the
 * text, the task id and the actions.
 */
using System.Collections.Generic;
using Sources.World.Tasks.Entities;
using UnityEngine;
using MireRa.DeveloperTools.CustomDictionaries;

namespace Sources.World.Dialogs.DeveloperTools
{
    [RequireComponent (typeof(MDialog))]
    public class MDialogPhrase : MonoBehaviour
    {
        /// <summary>
        /// Stored as its int value under "hp" by SerDialogPhrase.
        /// </summary>
        public enum HeroPosition
        {
            Left,
            Right
        }

        public string heroEmoji;
        public string heroBackground;

        public HeroPosition heroPosition;

        [TextArea(2, 10)]
        public string text;

        public int taskId;

        [PrefabName("Map_DialogHeroes")]
        public PrefabDictionaryPicker hero = new PrefabDictionaryPicker();

        public List<SerTaskAction> actions = new List<SerTaskAction>();
    }
}
