/*
 * Describes a sprite animation as a frame rate, a list of sprite names and a list of state names.
 * It writes these to JSON under the short keys f, sp and st and reads them back, and it resolves
 * the sprite names to Sprite assets through the map config.
 */
using System.Collections.Generic;
using UnityEngine;
using Sources.World.Map.Config;

namespace Sources.World.Map.Entities
{
    /** Описывает анимацию спрайта, например, раскачивание фонаря на ветру */
    public class SerSpriteAnimation : JSONSupport
    {
        public int FPS = 1;
        public List<string> sprites;
        public List<string> states;

        public SerSpriteAnimation()
        {
            // nop
        }

        public override JSONObject toJSON()
        {
            JSONObject obj = new JSONObject();
            obj.set("f", FPS);
            obj.set("sp", JSONArray.toArray(sprites));
            obj.set("st", JSONArray.toArray(states));
            return obj;
        }

        public override void fromJSON(JSONObject obj)
        {
            FPS = obj.getInt("f");
            sprites = JSONArray.readString(obj.getArray("sp"));
            states = JSONArray.readString(obj.getArray("st"));
        }

        /// <summary>
        /// Looks up each name in order in the map sprite table, so the result has one entry per
        /// name, in the same order.
        /// </summary>
        public List<Sprite> getSpritesList()
        {
            List<Sprite> list = new List<Sprite>();
            foreach(string s in sprites)
            {
                list.Add(MapConfig.Instance.mapSprites.getValue(s));
            }
            return list;
        }
    }
}
