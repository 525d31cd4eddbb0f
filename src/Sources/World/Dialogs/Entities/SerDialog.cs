/*
 * One serialized dialog: its id under "i" and its ordered phrases under "p"; reading replaces the
 * whole phrase list.
 */
using System.Collections.Generic;

namespace  Sources.World.Dialogs.Entities
{
    public class SerDialog : JSONSupport
    {
        public string id;
        public List<SerDialogPhrase> phrases = new List<SerDialogPhrase>();

        public override JSONObject toJSON()
        {
            JSONObject jsonObject = new JSONObject();

            jsonObject.set("i", id);
            jsonObject.set("p", phrases);
            return jsonObject;
        }

        public override void fromJSON(JSONObject obj)
        {
            id = obj.getString("i");
            phrases = JSONArray.read<SerDialogPhrase>(obj.getArray("p"));
        } 
    }
}
