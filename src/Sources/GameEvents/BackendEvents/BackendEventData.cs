/*
 * Describes a timed backend event as JSON: an id, a type, a start time and a duration, plus a raw
 * data object that is decoded into a typed payload on demand. Non-positive numbers and null fields
 * are left out when writing. When reading, a missing key leaves the current value, except
 * localTime. The event is active over the half-open span [startDate, startDate + duration).
 * startDate can be shifted once from the server clock to the local clock.
 */
using UnityEngine;

namespace Sources.GameEvents.BackendEvents
{
    public class BackendEventData : JSONSupport
    {
        public int id;
        public string type = string.Empty;
        public long startDate;
        public long duration;
        public JSONObject data = new JSONObject();
        public bool isLocalTime = false;

        public override JSONObject toJSON()
        {
            JSONObject o = new JSONObject();
            if (id > 0) o.set("id", id);
            if (type != null) o.set("type", type);
            if (startDate > 0) o.set("startDate", startDate);
            if (duration > 0) o.set("duration", duration);
            if (data != null) o.set("data", data);
            o.set("localTime", isLocalTime);
            return o;
        }

        public override void fromJSON(JSONObject obj)
        {
            if (obj.hasKey("id")) id = obj.getInt("id");
            if (obj.hasKey("type")) type = obj.getString("type");
            if (obj.hasKey("startDate")) startDate = obj.getLong("startDate");
            if (obj.hasKey("duration")) duration = obj.getLong("duration");
            if (obj.hasKey("data")) data = obj.getObject("data");
            // Read without a hasKey check, unlike the other fields.
            isLocalTime = obj.getBool("localTime");
        }

        public static bool isActive(BackendEventData data, long currentTime)
        {
            if (data == null) return false;

            long endTime = getEndTime(data);

            // For example, start 100 and duration 50 make the event active from 100 through 149,
            // but not at 150.
            if (currentTime >= data.startDate && currentTime < endTime)
                return true;

            return false;
        }

        public static long getEndTime(BackendEventData data)
        {
            if (data == null) 
                return 0;

            long endTime = data.startDate + data.duration;
            return endTime;
        }

        public void convertToLocalTime(long serverTime, long localTime)
        {
            // The flag limits the shift to a single time; duration stays as it is.
            if (!isLocalTime)
            {
                isLocalTime = true;
                startDate = convertTime(startDate, serverTime, localTime);
            }
        }

        public static long convertTime(long timeToConvert, long serverTime, long localTime)
        {
            // Zero keeps meaning "unset" rather than being shifted.
            if (timeToConvert == 0)
                return 0;

            // For example, start 1000 with server time 900 and local time 950 gives 1050.
            return timeToConvert - serverTime + localTime;
        }

        public T extractData<T>() where T : JSONSupport, new()
        {
            if (data == null)
                return null;

            // Each call builds a new object from the current data.
            T dataObj = new T();
            dataObj.fromJSON(data);

            return dataObj;
        }
    }
}
