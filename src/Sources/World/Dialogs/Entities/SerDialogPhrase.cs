/*
 * One serialized dialog line: text, optional task id, optional hero presentation and task actions.
 * toJSON writes only what is set and flattens the text to one line. fromJSON mirrors it, reads
 * emoji, background and position only when a hero is present, and always leaves actions non-null.
 */
using UnityEngine;
using System.Collections.Generic;
using Sources.World.Tasks.Entities;
using Sources.World.Dialogs.DeveloperTools;

namespace Sources.World.Dialogs.Entities
{
#pragma warning disable 1591
    public class SerDialogPhrase : JSONSupport
    {
        public string hero;
        public string heroEmoji;
        public string heroBackground;

        public MDialogPhrase.HeroPosition heroPosition;

        public List<SerTaskAction> actions;

        public string text;
        public bool isTranslated;

        public int taskId;

        /// <summary>
        /// Text already marked as translated is returned as is; otherwise it is passed to
        /// Translation._.
        /// </summary>
        public string getTranslatedText()
        {
            if (isTranslated)
                return text;

            return Translation._(text);
        }

        /// <summary>
        /// Example: "Hi\r\n\tthere" becomes "Hi there"; the newline turns into a space, and the
        /// carriage return and tab are dropped.
        /// </summary>
        public static string removeLines(string str)
        {
            str = str.Replace("\n", " ");
            str = str.Replace("\r", string.Empty);
            str = str.Replace("\t", string.Empty);
            return str;
        }

        public override JSONObject toJSON()
        {
            JSONObject JSON = new JSONObject();
            // Line breaks are lost on write; fromJSON reads the flattened text back as stored.
            JSON.set("t", removeLines(text));
            if (taskId != 0)
            {
                JSON.set("ti", taskId);
            }

            if (hero != null)
            {
                JSON.set("h", hero);

                if (heroEmoji != null)
                {
                    JSON.set("he", heroEmoji);
                }

                if (heroBackground != null)
                {
                    JSON.set("hb", heroBackground);
                }

                // Position is saved only together with a hero, so a hero-less phrase reads back
                // with the default, Left.
                JSON.set("hp", (int)heroPosition);
            }
            if (actions != null && actions.Count > 0)
            {
                JSON.set("a", actions);
            }

            return JSON;
        }

        public override void fromJSON(JSONObject obj)
        {
            text = obj.getString("t");

            if (obj.hasKey("ti"))
            {
                taskId = obj.getInt("ti");
            }

            if (obj.hasKey("h"))
            {
                hero = obj.getString("h");

                if (obj.hasKey("he"))
                {
                    heroEmoji = obj.getString("he");
                }

                if (obj.hasKey("hb"))
                {
                    heroBackground = obj.getString("hb");
                }

                // Read whenever "h" exists, matching toJSON, which always writes "hp" alongside
                // "h".
                heroPosition = (MDialogPhrase.HeroPosition)obj.getInt("hp");
            }

            if (obj.hasKey("a"))
            {
                actions = JSONArray.read<SerTaskAction>(obj.getArray("a"));
            }

            // Guarantees a list even when "a" was absent.
            if (actions == null)
            {
                actions = new List<SerTaskAction>();
            }
        }
    }
}
