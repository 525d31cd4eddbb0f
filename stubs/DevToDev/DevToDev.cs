// Stand-in for the devtodev analytics SDK (namespace DevToDev), written for this project's callers
// (Statistics2_DevToDev.cs): the calls are accepted, the user state kept and the events kept in memory.
using System.Collections.Generic;

namespace DevToDev
{
    public static class TutorialState
    {
        public const int Start = -1;
        public const int Finish = -2;
        public const int Skipped = 0;
    }

    public class CustomEventParams
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void AddParam(string key, string value)
        {
            Values[key] = value;
        }

        public void AddParam(string key, int value)
        {
            Values[key] = value;
        }
    }

    public static class Analytics
    {
        // Every event in order (custom events by their name; built-in ones as "RealPayment", "InAppPurchase",
        // "Tutorial", "LevelUp"); tests may read it.
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Events = new List<KeyValuePair<string, Dictionary<string, object>>>();
        public static string ApplicationVersion { get; set; }
        public static string UserId { get; set; }
        public static string AppId { get; private set; }
        public static int Level { get; private set; }

        /// <summary>
        /// Events are only appended to the in-memory list here; the devtodev SDK sends them to the
        /// devtodev service, and nothing in this stub is ever transmitted.
        /// </summary>
        static void add(string name, Dictionary<string, object> args)
        {
            Events.Add(new KeyValuePair<string, Dictionary<string, object>>(name, args));
        }

        /// <summary>
        /// Only appId is kept and secret is ignored; the devtodev SDK starts its session and
        /// reporting when initialized.
        /// </summary>
        public static void Initialize(string appId, string secret)
        {
            AppId = appId;
        }

        public static void ReplaceUserId(string fromUserId, string toUserId)
        {
            if (UserId == fromUserId)
                UserId = toUserId;
        }

        public static void CurrentLevel(int level)
        {
            Level = level;
        }

        public static void LevelUp(int level)
        {
            Level = level;
            add("LevelUp", new Dictionary<string, object> { { "level", level } });
        }

        public static void CustomEvent(string eventName, CustomEventParams eventParams)
        {
            add(eventName, new Dictionary<string, object>(eventParams.Values));
        }

        public static void RealPayment(string paymentId, float inAppPrice, string inAppName, string inAppCurrencyISOCode)
        {
            add("RealPayment", new Dictionary<string, object>
            {
                { "paymentId", paymentId }, { "price", inAppPrice }, { "name", inAppName }, { "currency", inAppCurrencyISOCode }
            });
        }

        public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency)
        {
            add("InAppPurchase", new Dictionary<string, object>
            {
                { "id", purchaseId }, { "type", purchaseType }, { "amount", purchaseAmount }, { "price", purchasePrice }, { "currency", purchaseCurrency }
            });
        }

        public static void Tutorial(int step)
        {
            add("Tutorial", new Dictionary<string, object> { { "step", step } });
        }
    }
}
