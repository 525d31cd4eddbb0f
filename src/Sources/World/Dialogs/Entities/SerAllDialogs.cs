/*
 * Root of the serialized dialog data. Dialogs and heroes are kept in dictionaries keyed by id but
 * written as plain lists under "d" and "h". fromJSON adds into the existing dictionaries without
 * clearing them, so a later entry with a duplicate id replaces the earlier one.
 */
using System.Collections.Generic;

namespace  Sources.World.Dialogs.Entities
{
    #pragma warning disable 1591
    public class SerAllDialogs : JSONSupport
    {
        public Dictionary<string, SerDialog> dialogs = new Dictionary<string, SerDialog>();
        public Dictionary<string, SerDialogHero> heroes = new Dictionary<string, SerDialogHero>();

        /// <summary>
        /// Returns null for an unknown id rather than throwing.
        /// </summary>
        public SerDialog getDialog(string id)
        {
            if (dialogs.ContainsKey(id))
            {
                return dialogs[id];
            }
            return null;
        }
        
        public override JSONObject toJSON()
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.set("d", new List<SerDialog>(dialogs.Values));
            jsonObject.set("h", new List<SerDialogHero>(heroes.Values));
            return jsonObject;
        }

        public override void fromJSON(JSONObject obj)
        {
            List<SerDialog> dialogsArray = JSONArray.read<SerDialog>(obj.getArray("d"));
            foreach (var dialog in dialogsArray)
            {
                dialogs[dialog.id] = dialog;
            }

            List<SerDialogHero> heroesArray = JSONArray.read<SerDialogHero>(obj.getArray("h"));
            foreach (var hero in heroesArray)
            {
                heroes[hero.id] = hero;
            }
        }
    }
}
