/*
 * A task keyed by a string id. It writes only "ti" and "a", and leaves out "a" when there are no
 * actions. fromJSON always leaves actions non-null. Its string taskId hides SerTask's int taskId,
 * so code typed as SerTask sees the base field.
 */
using System.Collections.Generic;

namespace Sources.World.Tasks.Entities
{
    public class SerCustomTask : SerTask
    {
        public string taskId;

        public override JSONObject toJSON()
        {
            var obj = new JSONObject();
            obj.set("ti", taskId);

            if (actions != null && actions.Count > 0) obj.set("a", actions);

            return obj;
        }

        public override void fromJSON(JSONObject obj)
        {
            taskId = obj.getString("ti");

            if (obj.hasKey("a")) actions = JSONArray.read<SerTaskAction>(obj.getArray("a"));

            if (actions == null) actions = new List<SerTaskAction>();
        }
    }
}
