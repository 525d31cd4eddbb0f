/*
 * The timed events the server announces (for example the bonus collection). Their times are
 * turned into local time; events that have not ended are kept and saved, so an offline start still
 * knows them.
 */
using System.Collections.Generic;

namespace Sources.GameEvents.BackendEvents
{
    public class BackendEventsManager
    {
        private const string STORAGE_KEY = "backend.events";

        private static BackendEventsManager _instance;
        public static BackendEventsManager Instance
        {
            get { return _instance ??= new BackendEventsManager(); }
        }

        private List<BackendEventData> _events = new List<BackendEventData>();

        public void init()
        {
            string saved = KeyValue.readString(STORAGE_KEY, null);
            _events = string.IsNullOrEmpty(saved) ? new List<BackendEventData>() : JSONArray.read<BackendEventData>(new JSONArray(saved));
            _events.RemoveAll(e => BackendEventData.getEndTime(e) <= TimeUtilsMS.Now);
        }

        public void updateActiveEvents(List<BackendEventData> events, long serverTime, long localTime)
        {
            _events = new List<BackendEventData>();
            foreach (BackendEventData e in events)
            {
                e.convertToLocalTime(serverTime, localTime);
                if (BackendEventData.getEndTime(e) > localTime)
                    _events.Add(e);
            }
            save();
        }

        public void removeAllActiveEvents()
        {
            _events.Clear();
            save();
        }

        // The event of this type running now, or null.
        public BackendEventData getActiveEvent(string type)
        {
            return _events.Find(e => e.type == type && BackendEventData.isActive(e, TimeUtilsMS.Now));
        }

        private void save()
        {
            KeyValue.writeString(STORAGE_KEY, JSONArray.toArray(_events).ToString());
        }
    }
}
