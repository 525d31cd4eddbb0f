// Stand-in for Facebook.Unity (Facebook SDK for Unity), written for this project's callers: a local sign-in.
// Log-in answers for a local user (FB_STANDIN_USER_ID / FB_STANDIN_USER_NAME) whose friends a setting gives
// (FB_STANDIN_FRIENDS: "id:Name,id:Name"); Graph calls and app requests are answered from the in-memory store
// StandInGraph, which sent requests fill; an app request without recipients is the friend picker, where the
// user picks those friends (a cancel when there are none). No network, no key.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }
    public enum OGActionType { TURN }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }

    class Result : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; }
        public bool Cancelled { get; }
        public IDictionary<string, object> ResultDictionary { get; }

        public Result(object answer, string error = null, bool cancelled = false)
        {
            Error = error;
            Cancelled = cancelled;
            // The answer goes through its JSON text, as a Graph answer would.
            if (answer != null)
                ResultDictionary = Json.Deserialize(Json.Serialize(answer)) as Dictionary<string, object>;
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    // The in-memory Graph: the local user, friends, invitable friends, sent app requests, feed posts and
    // logged app events. Tests may read it.
    public static class StandInGraph
    {
        public static List<Dictionary<string, object>> Friends => (Environment.GetEnvironmentVariable("FB_STANDIN_FRIENDS") ?? "")
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(f => f.Split(':', 2)).Select(f => Person(f[0], f.Length > 1 ? f[1] : f[0])).ToList();
        public static readonly List<Dictionary<string, object>> InvitableFriends = new List<Dictionary<string, object>>();
        public static readonly List<Dictionary<string, object>> Requests = new List<Dictionary<string, object>>();
        public static readonly List<Dictionary<string, object>> Feed = new List<Dictionary<string, object>>();
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> AppEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

        // The player closes the log-in dialog: the next log-ins answer "cancelled" (tests set it).
        public static bool CancelLogIn;
        public static string UserId => Environment.GetEnvironmentVariable("FB_STANDIN_USER_ID") ?? "1000";
        public static string UserName => Environment.GetEnvironmentVariable("FB_STANDIN_USER_NAME") ?? "Local Player";

        static int nextId = 1;

        // A user in the Graph shape the callers read (id, name, first_name, picture.data.url).
        public static Dictionary<string, object> Person(string id, string name)
        {
            return new Dictionary<string, object>
            {
                { "id", id },
                { "name", name },
                { "first_name", name.Split(' ')[0] },
                { "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", "https://graph.facebook.com/" + id + "/picture" } } } } }
            };
        }

        internal static Result answer(string query, HttpMethod method, IDictionary<string, string> form)
        {
            string path = query.Split('?')[0].TrimEnd('/');
            if (method == HttpMethod.GET)
            {
                if (path == "/me")
                    return new Result(Person(UserId, UserName));
                var list = path == "/me/friends" ? Friends : path == "/me/invitable_friends" ? InvitableFriends
                    : path == "/me/apprequests" ? Requests.Where(r => r["to"] is Dictionary<string, object> to && (string)to["id"] == UserId).ToList() : null;
                if (list == null)
                    return new Result(null, "Unknown path " + path);
                int limit = form != null && form.TryGetValue("limit", out var s) && int.TryParse(s, out var n) ? n : 25;
                return new Result(new Dictionary<string, object> { { "data", list.Take(limit).ToList() } });
            }
            if (method == HttpMethod.POST && path == "/me/feed")
            {
                var post = (form ?? new Dictionary<string, string>()).ToDictionary(p => p.Key, p => (object)p.Value);
                post["id"] = UserId + "_" + nextId++;
                Feed.Add(post);
                return new Result(new Dictionary<string, object> { { "id", post["id"] } });
            }
            if (method == HttpMethod.DELETE)
            {
                int removed = Requests.RemoveAll(r => "/" + r["id"] == path);
                return removed > 0 ? new Result(new Dictionary<string, object> { { "success", true } }) : new Result(null, "Unknown object " + path);
            }
            return new Result(null, "Unsupported call " + method + " " + path);
        }

        internal static Result send(string message, IEnumerable<string> to, string data)
        {
            var ids = to?.ToList();
            if (ids == null || ids.Count == 0)
                return new Result(null, null, true);
            string request = (nextId++).ToString();
            var recipients = new List<object>();
            foreach (var id in ids)
            {
                Requests.Add(new Dictionary<string, object>
                {
                    { "id", request + "_" + id },
                    { "from", new Dictionary<string, object> { { "id", UserId }, { "name", UserName } } },
                    { "to", new Dictionary<string, object> { { "id", id } } },
                    { "message", message },
                    { "data", data },
                    { "created_time", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss+0000") }
                });
                recipients.Add(id);
            }
            return new Result(new Dictionary<string, object> { { "request", request }, { "to", recipients } });
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        /// <summary>
        /// In this stub the token has no ExpirationTime, unlike the SDK's AccessToken. IsLoggedIn
        /// therefore stays true until LogOut.
        /// </summary>
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;
        public static string AppId => Environment.GetEnvironmentVariable("FB_STANDIN_APP_ID") ?? "standin";

        /// <summary>
        /// Here Init completes at once and calls onInitComplete before returning. The SDK's Init
        /// calls back only after the platform SDK has started.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            LogAppEvent("fb_mobile_activate_app");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            logIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            logIn(permissions, callback);
        }

        static void logIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (!IsInitialized)
            {
                callback?.Invoke(new Result(null, "FB.Init has not been called"));
                return;
            }
            if (StandInGraph.CancelLogIn)
            {
                callback?.Invoke(new Result(null, null, true));
                return;
            }
            var token = AccessToken.CurrentAccessToken;
            // Every requested permission is granted here and kept across later log-ins. In the SDK
            // the player can decline permissions in the log-in dialog.
            var granted = (token?.Permissions ?? Enumerable.Empty<string>()).Union(permissions ?? Enumerable.Empty<string>()).ToList();
            AccessToken.CurrentAccessToken = new AccessToken
            {
                UserId = StandInGraph.UserId,
                TokenString = token?.TokenString ?? Guid.NewGuid().ToString("N"),
                Permissions = granted
            };
            callback?.Invoke(new Result(new Dictionary<string, object>
            {
                { "user_id", StandInGraph.UserId },
                { "access_token", AccessToken.CurrentAccessToken.TokenString },
                { "permissions", granted }
            }));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = IsLoggedIn ? StandInGraph.answer(query, method, formData) : new Result(null, "Not logged in");
            callback?.Invoke(result);
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "",
            string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            AppRequest(message, to, null, null, null, data, title, callback);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            if (to == null || !to.Any())
                to = StandInGraph.Friends.Select(f => (string)f["id"]);
            var ids = to.Except(excludeIds ?? Enumerable.Empty<string>()).Take(maxRecipients ?? int.MaxValue);
            var result = IsLoggedIn ? StandInGraph.send(message, ids, data) : new Result(null, "Not logged in", true);
            callback?.Invoke(result);
        }

        /// <summary>
        /// The event is only recorded in StandInGraph.AppEvents. The SDK sends it to Facebook's app
        /// analytics instead.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            var args = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
            if (valueToSum != null)
                args["_valueToSum"] = valueToSum.Value;
            StandInGraph.AppEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(logEvent, args));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            var args = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>()) { ["fb_currency"] = currency };
            LogAppEvent("fb_mobile_purchase", logPurchase, args);
        }
    }
}
