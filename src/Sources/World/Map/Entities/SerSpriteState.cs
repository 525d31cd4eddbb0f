using UnityEngine;
using Sources.World.Map.Config;
using Sources.World.Map.Viewer;

using State = Sources.World.Map.Viewer.MapSpriteStates.State;
namespace Sources.World.Map.Entities
{
    /** Описывает состояние отображения обьекта на карте.
     *
     * Например, свет горит, или закрыт, или открыт, или же выключен.
     */
    public class SerSpriteState : JSONSupport
    {
        public string stateId = string.Empty;

        // Если не задано (т.е. == null), отображается дефолтная текстура
        public bool animateTextureChange;
        public string stateTexture;

        // кешированное поле, не сериализуется
        public State stateInfo;

        public SerSpriteState()
        {
            // nop
        }

        /** Позволяет получить данные, необходимые для работы с текстурой */
        public State getStateInfo()
        {
            if (stateInfo == null)
            {
                stateInfo = new State();
                stateInfo.stateId = stateId;
                stateInfo.animateChange = animateTextureChange;
                if (stateTexture != null)
                {
                    stateInfo.texture = MapConfig.Instance.mapSprites.getValue(stateTexture);
                }
            }
            return stateInfo;
        }

        public override JSONObject toJSON()
        {
            JSONObject json = new JSONObject();
            json.set("si", stateId);
            if (stateTexture != null)
            {
                json.set("st", stateTexture);
                json.set("atc", animateTextureChange ? 1 : 0);
            }
            return json;
        }

        public override void fromJSON(JSONObject obj)
        {
            stateId = obj.getString("si");
            if (obj.hasKey("st"))
            {
                stateTexture = obj.getString("st");
                animateTextureChange = obj.getInt("atc") > 0;
            }
        }
    }
}
