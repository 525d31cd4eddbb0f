/*
 * Serialized dialog hero: id, name, default image, and two maps from emoji or background keys to
 * image names. "e" is always written, while "b" is written only when non-empty. On read both are
 * optional, and an absent key leaves the current dictionary, which is empty for a new object.
 */
using Sources.World.Map.Entities;
using System.Collections.Generic;

namespace Sources.World.Dialogs.Entities
{
    public class SerDialogHero : JSONSupport
    {
        public string id;
        public string heroName;
        public string defaultImage;
        public Dictionary<string, string> emojiImages = new Dictionary<string, string>();
        public Dictionary<string, string> backgroundImages = new Dictionary<string, string>();

        public override JSONObject toJSON()
        {
            JSONObject jsonObject = new JSONObject();

            jsonObject.set("i", id);
            jsonObject.set("n", heroName);
            jsonObject.set("di", defaultImage);
            jsonObject.set("e", SerGroup.saveJSONDictionary(emojiImages));

            // A null or empty map writes nothing, and reading such data back yields the empty
            // dictionary from the field initializer.
            if (backgroundImages != null && backgroundImages.Count > 0)
            {
                jsonObject.set("b", SerGroup.saveJSONDictionary(backgroundImages));
            }
            return jsonObject;
        }

        public override void fromJSON(JSONObject obj)
        {
            id = obj.getString("i");
            heroName = obj.getString("n");
            defaultImage = obj.getString("di");

            if (obj.hasKey("e"))
            {
                emojiImages = SerGroup.readJSONDictionary(obj.getArray("e"));
            }

            if (obj.hasKey("b"))
            {
                backgroundImages = SerGroup.readJSONDictionary(obj.getArray("b"));
            }
        }
    }
}
