/*
 * One change the player made, applied to the local player at once and sent to the server as
 * {type, time, params}. Each subclass names its type, writes and reads its params and applies
 * itself to a Player. create() reads the JSON form back into the subclass of its type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sources.Backend.PendingActions
{
    public abstract class PendingAction : JSONSupport
    {
        public readonly PendingActionType type;
        public long actionTime;

        protected PendingAction(PendingActionType type)
        {
            this.type = type;
            actionTime = TimeUtilsMS.Now;
        }

        protected virtual JSONObject getActionParams()
        {
            return new JSONObject();
        }

        protected virtual void readActionParams(JSONObject obj)
        {
        }

        public abstract void updatePlayer(Player player);

        // Whether a queued action is applied again onto a player that comes from the server.
        public virtual bool shouldBeRepeated()
        {
            return true;
        }

        public override JSONObject toJSON()
        {
            JSONObject obj = new JSONObject();
            obj.set("type", (int)type);
            obj.set("time", actionTime);
            obj.set("params", getActionParams() ?? new JSONObject());
            return obj;
        }

        public override void fromJSON(JSONObject obj)
        {
            actionTime = obj.getLong("time");
            readActionParams(obj.getObject("params") ?? new JSONObject());
        }

        private static Dictionary<PendingActionType, Type> _types;

        // Null when the type is unknown to this build.
        public static PendingAction create(JSONObject obj)
        {
            if (_types == null)
            {
                var types = new Dictionary<PendingActionType, Type>();
                foreach (Type t in typeof(PendingAction).Assembly.GetTypes())
                {
                    if (t.IsAbstract || !typeof(PendingAction).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    var sample = (PendingAction)Activator.CreateInstance(t);
                    types[sample.type] = t;
                }
                _types = types;
            }
            Type type;
            if (obj == null || !_types.TryGetValue((PendingActionType)obj.getInt("type"), out type))
                return null;
            var action = (PendingAction)Activator.CreateInstance(type);
            action.fromJSON(obj);
            return action;
        }
    }
}
