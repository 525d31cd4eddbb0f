/*
 * Data objects for push notifications that round-trip through JSON: NotificationContent holds one
 * text variant, and PushNotification holds a push type with its target platforms, a list of
 * contents and a schedule. setSchedule sets the delivery time, repeat settings and night mode, and
 * records the device timezone at the moment it is called.
 */
using System;
using System.Collections.Generic;

namespace Sources.api.entities {
    
    public class NotificationContent: JSONSupport {
        private string varId;

        public NotificationContent(string variantId, string title, string text) {
            // Null or empty arguments are stored as empty strings.
            this.variantId = !string.IsNullOrEmpty(variantId) ? variantId : string.Empty;
            this.title = !string.IsNullOrEmpty(title) ? title : string.Empty;
            this.text = !string.IsNullOrEmpty(text) ? text : string.Empty;
            // data receives the raw variantId argument, so a null argument leaves data null.
            this.data = variantId;
        }
        
        public NotificationContent() {}

        public string variantId { 
            // Reads as an empty string when the field is null, for example after fromJSON with no
            // "variantId" key.
            get => varId ?? string.Empty;
            private set => varId = value; 
        }

        private string title = string.Empty;

        private string text = string.Empty;
        private string data = string.Empty;

        public override void fromJSON(JSONObject obj) {
            this.variantId = obj.getString("variantId");
            this.title = obj.getString("title");
            this.text = obj.getString("text");
            this.data = obj.getString("data");
        }

        public override JSONObject toJSON() {
            JSONObject result = base.toJSON();
            result.set("variantId", this.variantId);
            result.set("title", this.title);
            result.set("text", this.text);
            result.set("data", this.data);
            return result;
        }
    }

    public class PushNotification: JSONSupport {
        private List<string> platforms;
        private long nextPushUTC;
        private int timezone;
        private NightMode nightMode;
        private int repeat;
        private long repeatInterval;
        private long repeatDiff;
        
        public PushNotification() {}

        /// <summary>
        /// contents is set only here and in fromJSON, so addContent needs one of them to have run
        /// with a non-null list.
        /// </summary>
        public PushNotification(string id, List<string> platforms, List<NotificationContent> contents) {
            this.pushTypeId = id;
            this.platforms = platforms;
            this.contents = contents;
        }

        public string pushTypeId { get; private set; }


        public List<NotificationContent> contents { get; private set; }
        
        public void addContent(NotificationContent content) {
            this.contents.Add(content);
        }

        /// <summary>
        /// The timezone offset is taken when this method is called, not when the push is sent. By
        /// default there is no repeat, and the night mode is morning.
        /// </summary>
        public void setSchedule(
            long timestamp, 
            int repeatCount = 0, 
            long interval = 0L, 
            long delta = 0L, 
            NightMode mode = NightMode.morning
            ) {
            this.nextPushUTC = timestamp;
            this.timezone = MireRaNative.getTimezoneOffset();
            this.nightMode = mode;

            this.repeat = repeatCount;
            this.repeatInterval = interval;
            this.repeatDiff = delta;
        }

        public override void fromJSON(JSONObject obj) 
        {
            base.fromJSON(obj);
            this.pushTypeId = obj.getString("pushTypeId");
            JSONArray platformArr = obj.getArray("platforms");
            // platforms keeps its earlier value when the array is missing.
            if (platformArr != null) {
                this.platforms = JSONArray.readString(platformArr);
            }
            this.contents = JSONArray.read<NotificationContent>(obj.getArray("contents"));
            this.nextPushUTC = obj.getLong("nextPushUTC");
            this.timezone = obj.getInt("timezone");
            this.repeat = obj.getInt("repeat");
            this.repeatInterval = obj.getLong("repeatInterval");
            this.repeatDiff = obj.getLong("repeatDiff");
            string modeString = obj.getString("nightMode");
            // The name written by toJSON parses back to the same member. Enum.Parse is
            // case-sensitive, and an unknown name is logged while nightMode keeps its earlier
            // value.
            if (!String.IsNullOrEmpty(modeString)) {
                try
                {
                    this.nightMode = (NightMode)System.Enum.Parse(typeof (NightMode), modeString);
                }
                catch (ArgumentException)
                {
                    Console.WriteLine ("'{0}' is not a member of the NightMode enumeration.", modeString);
                }
                
            }
            
        }

        public override JSONObject toJSON()
        {
            JSONObject result = base.toJSON();
            result.set("pushTypeId", this.pushTypeId);
            result.set("platforms", JSONArray.toArray(this.platforms));
            result.set("contents", JSONArray.toArray(this.contents));
            result.set("nextPushUTC", this.nextPushUTC);
            result.set("timezone", this.timezone);
            // Written as the member name so that fromJSON can parse it back.
            result.set("nightMode", this.nightMode.ToString());
            result.set("repeat", this.repeat);
            result.set("repeatInterval", this.repeatInterval);
            result.set("repeatDiff", this.repeatDiff);
            
            return result;
        }

        public enum NightMode {
            morning,
            deliver,
            cancel
        }
    }
}
