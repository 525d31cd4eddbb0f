/*
 * Exposes a UI event dispatcher for EventObject through the DB-named methods of IEventDispatcher,
 * each forwarding its arguments unchanged to the matching inherited UIEventDispatcher method, so
 * adding, querying, dispatching and removing listeners all share one listener store.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace DragonBones
{
    public class DragonBoneUIEventDispatcher_MonoBehaivor : UIEventDispatcher<EventObject>, IEventDispatcher<EventObject>
    {
        public void AddDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            AddEventListener(type, listener);
        }

        public void DispatchDBEvent(string type, EventObject eventObject)
        {
            DispatchEvent(type, eventObject);
        }

        public bool HasDBEventListener(string type)
        {
            return this.HasEventListener(type);
        }

        public void RemoveDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            this.RemoveEventListener(type, listener);
        }
    }
}
