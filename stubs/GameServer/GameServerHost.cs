// Stand-in for the game's server (not rebuilt here), written for this project's client (src/Api*.cs).
// HTTP on 127.0.0.1: players kept in memory by device id (and social id), with the pending actions
// they send applied through the game's own PendingAction classes; sessions, friends, requests,
// payments, planned pushes, one daily bonus a day, and the events and cross-promotion list of its data file
// (server-data.json beside it, read at start). A wrong device token, a wrong session token, an unknown payment
// and every store receipt (no store's signature can be verified here) are refused ("success": false).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Sources.Backend.PendingActions;
using Sources.Economics.Transactions;
using Sources.Economics.Transactions.PendingActions;
using Sources.GameEvents.BackendEvents;
using Sources.Platform.Social.Requests;

namespace GameServer
{
    public class GameServerHost
    {
        // The client's device-token salt (ApiLoading.DeviceIdKey): the token is hash64(deviceId + salt).
        private const string DeviceIdKey = "DEVICE_ID_KEY_PLACEHOLDER";
        private const int RandomFriends = 10;
        private static readonly HashSet<string> PlayRoutes = new HashSet<string> { "/play/player/", "/play/reset-progress/", "/play/friends2/",
            "/play/request/send/", "/play/request/friend/add/", "/play/request/friend/delete/", "/play/eco/check_transaction/", "/play/eco/accept_payment/" };

        private class Account
        {
            public Player player;
            public string aToken;
            public long dailyBonusDay;
            public readonly Dictionary<string, JSONObject> pushes = new Dictionary<string, JSONObject>();
        }

        private class Payment
        {
            public string playerId, productId, transactionId;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, Account> _byDevice = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> _byService = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> _byId = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, Payment> _payments = new Dictionary<string, Payment>();
        private readonly HashSet<string> _transactions = new HashSet<string>();
        private PurchasesFromBackend _pricelist;
        private JSONObject _pricelistJson;
        private long _ids;
        private HttpListener _listener;
        private Thread _thread;

        public int Port { get; private set; }

        // From the data file: the cross-promotion list sent with each sign-in ({"zones": {zone: [game ids]}, "games": {id: game}}),
        // its images' paths made this server's addresses, and the timed events ({id, type, startDate, duration, data}).
        private JSONObject _promo;
        private List<BackendEventData> _events = new List<BackendEventData>();

        // The store's receipt check: none can be had here, so every receipt is refused; only tests give one.
        public Func<string, string, bool> receiptCheck;

        // port 0 takes a free one.
        public void Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            UnityEngine.TextAsset asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>("pricelist");
            _pricelistJson = asset != null ? new JSONObject(asset.text) : new JSONObject();
            _pricelist = JSONObject.read<PurchasesFromBackend>(_pricelistJson);
            readData(Path.Combine(AppContext.BaseDirectory, "server-data.json"));
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Prefixes.Add("http://localhost:" + port + "/");
            _listener.Start();
            _thread = new Thread(serve) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
        }

        private void readData(string path)
        {
            JsonNode data = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : new JsonObject();
            if (data["promo"]?["games"] is JsonObject games)
                foreach (var game in games)
                    foreach (string key in new[] { "image", "bigImage" })
                        if (game.Value[key]?.GetValue<string>() is string image && image.StartsWith("/"))
                            game.Value[key] = "http://127.0.0.1:" + Port + image;
            _promo = data["promo"] != null ? new JSONObject(data["promo"].ToJsonString()) : null;
            _events = data["events"] != null ? JSONArray.read<BackendEventData>(new JSONArray(data["events"].ToJsonString())) : _events;
        }

        public void Stop()
        {
            _listener?.Close();
            _thread?.Join(2000);
            _listener = null;
        }

        public Player getPlayerByDevice(string deviceId)
        {
            lock (_lock)
                return _byDevice.TryGetValue(deviceId, out Account a) ? a.player : null;
        }

        public List<string> getScheduledPushes(string playerId)
        {
            lock (_lock)
                return _byId.TryGetValue(playerId, out Account a) ? new List<string>(a.pushes.Keys) : new List<string>();
        }

        private void serve()
        {
            while (_listener != null && _listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    JSONObject reply;
                    lock (_lock)
                        reply = route(ctx.Request.Url.AbsolutePath, new JSONObject(body));
                    byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString());
                    ctx.Response.ContentType = "text/json";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[GameServer] " + e);
                    try { ctx.Response.StatusCode = 500; }
                    catch (Exception) { } // the reply has begun, or Stop closed the listener meanwhile
                }
                try { ctx.Response.Close(); }
                catch (ObjectDisposedException) { } // Stop closed it with the listener
            }
        }

        private static JSONObject result(bool success, string error = null)
        {
            JSONObject obj = new JSONObject();
            obj.set("success", success);
            if (error != null)
                obj.set("error", error);
            return obj;
        }

        private string newId(string prefix)
        {
            return prefix + (++_ids) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private JSONObject route(string path, JSONObject req)
        {
            switch (path)
            {
                case "/ping/": return result(true);
                case "/auth/": return auth(req);
                case "/auth-soft-merge/": return merge(req, false);
                case "/auth-hard-merge/": return merge(req, true);
                case "/planPush/":
                case "/cancelPush/": return push(path, req);
            }
            return path.StartsWith("/play/") ? play(path, req) : result(false, "unknown route");
        }

        // The device entry of an auth body when its token is right, else null.
        private static string deviceId(JSONObject req)
        {
            JSONObject device = req.getObject("auth")?.getObject("idDevice");
            string user = device?.getString("user");
            if (string.IsNullOrEmpty(user) || device.getString("token") != Crypto.hash64(user + DeviceIdKey))
                return null;
            return user;
        }

        private static string serviceId(JSONObject req)
        {
            JSONObject service = req.getObject("auth")?.getObject("idService");
            string user = service?.getString("user");
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(service.getString("token")))
                return null;
            return service.getString("id") + ":" + user;
        }

        private Player newPlayer(string playerId)
        {
            long now = TimeUtilsMS.Now;
            return new Player
            {
                playerId = playerId,
                photo = string.Empty,
                level = new List<int>(),
                created = now,
                lastUpdateTime = now,
                previousLaunch = now
            };
        }

        private Account account(string device)
        {
            if (!_byDevice.TryGetValue(device, out Account acc))
            {
                acc = new Account { player = newPlayer(newId("p")) };
                _byDevice[device] = acc;
                _byId[acc.player.playerId] = acc;
            }
            return acc;
        }

        private void link(string service, Account acc)
        {
            _byService[service] = acc;
            acc.player.verifiedServiceId = service;
        }

        private JSONObject playerJson(Account acc)
        {
            acc.player.lastUpdateTime = TimeUtilsMS.Now;
            return acc.player.toJSON();
        }

        private JSONObject auth(JSONObject req)
        {
            string device = deviceId(req);
            if (device == null)
                return result(false, "wrong device token");
            string service = serviceId(req);
            Account acc = service != null && _byService.TryGetValue(service, out Account linked) ? linked : account(device);
            _byDevice[device] = acc;
            if (service != null)
                link(service, acc);
            acc.aToken ??= newId("a");
            string token = newId("s");
            _sessions[token] = acc.player.playerId;
            acc.player.previousLaunch = acc.player.lastUpdateTime;
            acc.player.launch++;
            long today = TimeUtilsMS.Now / TimeUtilsMS.daysToMs(1);
            if (acc.dailyBonusDay != today)
            {
                acc.dailyBonusDay = today;
                acc.player.isDailyBonus = true;
            }

            JSONObject reply = result(true);
            applyPending(reply, acc, req);
            JSONObject data = new JSONObject();
            data.set("token", token);
            data.set("a_token", acc.aToken);
            data.set("pricelist", _pricelistJson);
            data.set("backendEvents", JSONArray.toArray(_events.Where(e => BackendEventData.getEndTime(e) > TimeUtilsMS.Now).ToList()));
            if (_promo != null)
                data.set("promo", _promo);
            reply.set("data", data);
            reply.set("player", playerJson(acc));
            return reply;
        }

        private static JSONObject diff(Account acc)
        {
            JSONObject obj = new JSONObject();
            obj.set("id", acc.player.playerId);
            obj.set("coins", acc.player.coins);
            obj.set("crystals", acc.player.crystals);
            obj.set("level", acc.player.level.Count);
            return obj;
        }

        // Soft: links the social id to the device's player unless it belongs to another one, then
        // answers both for the player to choose. Hard: keeps preferId and links both ids to it.
        private JSONObject merge(JSONObject req, bool hard)
        {
            string device = deviceId(req);
            string service = serviceId(req);
            if (device == null || service == null)
                return result(false, "wrong credentials");
            Account current = account(device);
            _byService.TryGetValue(service, out Account previous);
            JSONObject data = new JSONObject();
            if (previous == null || previous == current)
            {
                link(service, current);
                data.set("merge", true);
                data.set("mergedPlayerId", current.player.playerId);
            }
            else if (!hard)
            {
                data.set("merge", false);
                data.set("currentPlayer", diff(current));
                data.set("previousPlayer", diff(previous));
            }
            else
            {
                string prefer = req.getString("preferId");
                Account keep = prefer == previous.player.playerId ? previous : prefer == current.player.playerId ? current : null;
                if (keep == null)
                    return result(false, "unknown preferId");
                _byDevice[device] = keep;
                link(service, keep);
                data.set("merge", true);
                data.set("mergedPlayerId", keep.player.playerId);
            }
            JSONObject reply = result(true);
            reply.set("data", data);
            return reply;
        }

        // All actions or none: applied to a copy that replaces the player when every one applied.
        private void applyPending(JSONObject reply, Account acc, JSONObject req)
        {
            JSONArray pa = req.getArray("pa");
            if (pa == null)
                return;
            long shift = TimeUtilsMS.Now - req.getLong("time");
            Player copy = JSONObject.read<Player>(new JSONObject(acc.player.toJSON().ToString()));
            try
            {
                for (int i = 0; i < pa.Count; i++)
                {
                    PendingAction action = PendingAction.create(pa.getObject(i));
                    if (action == null)
                        throw new InvalidDataException("unknown action " + pa.getObject(i));
                    action.actionTime += shift;
                    action.updatePlayer(copy);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[GameServer] pending actions refused: " + e.Message);
                reply.set("pa", false);
                return;
            }
            acc.player = copy;
            reply.set("pa", true);
        }

        private JSONObject play(string path, JSONObject req)
        {
            string playerId = req.getString("playerId");
            string token = req.getString("token");
            if (token == null || !_sessions.TryGetValue(token, out string owner) || owner != playerId)
                return result(false, "wrong token");
            const string prefix = "/play/eco/product/", suffix = "/payment_id/";
            bool product = path.StartsWith(prefix) && path.EndsWith(suffix) && path.Length > prefix.Length + suffix.Length;
            if (!product && !PlayRoutes.Contains(path))
                return result(false, "unknown route");
            Account acc = _byId[playerId];
            JSONObject data = req.getObject("data") ?? new JSONObject();
            JSONObject reply = result(true);
            applyPending(reply, acc, req);
            JSONObject outData = new JSONObject();
            bool ok = true, withPlayer = true;
            switch (path)
            {
                case "/play/player/":
                    break;
                case "/play/reset-progress/":
                    string service = acc.player.verifiedServiceId;
                    acc.player = newPlayer(playerId);
                    acc.player.verifiedServiceId = service;
                    break;
                case "/play/friends2/":
                    outData = friends(acc, JSONArray.readString(data.getArray("ids")));
                    withPlayer = false;
                    break;
                case "/play/request/send/":
                    ok = sendRequest(acc, (RequestType)data.getInt("type"), data.getString("to"));
                    withPlayer = false;
                    break;
                case "/play/request/friend/add/":
                    outData.set("friendAdded", addFriend(acc, data.getString("requestToken"), data.getString("friendId")));
                    break;
                case "/play/request/friend/delete/":
                    ok = _byId.TryGetValue(data.getString("friendId") ?? "", out Account friend);
                    if (ok)
                    {
                        acc.player.friends.Remove(friend.player.playerId);
                        friend.player.friends.Remove(playerId);
                    }
                    break;
                case "/play/eco/check_transaction/":
                    outData = checkTransaction(acc, data.getString("paymentId"), data.getString("transactionId"));
                    break;
                case "/play/eco/accept_payment/":
                    ok = acceptPayment(acc, data.getString("paymentId"));
                    break;
                default:
                    outData = paymentId(acc, path.Substring(prefix.Length, path.Length - prefix.Length - suffix.Length));
                    ok = outData != null;
                    withPlayer = false;
                    break;
            }
            reply.set("success", ok);
            if (outData != null)
                reply.set("data", outData);
            if (withPlayer || req.hasKey("pa"))
                reply.set("player", playerJson(acc));
            return reply;
        }

        private static JSONObject shortJson(Player p)
        {
            return JSONObject.read<PlayerShort>(new JSONObject(p.toJSON().ToString())).toJSON();
        }

        private JSONObject friends(Account acc, List<string> socialIds)
        {
            JSONArray social = new JSONArray(), game = new JSONArray(), random = new JSONArray();
            foreach (Account other in _byId.Values)
            {
                Player p = other.player;
                if (other == acc)
                    continue;
                if (p.verifiedServiceId != null && socialIds.Contains(p.verifiedServiceId))
                    social.Add(shortJson(p));
                else if (acc.player.friends.Contains(p.playerId))
                    game.Add(shortJson(p));
                else if (random.Count < RandomFriends)
                    random.Add(shortJson(p));
            }
            JSONObject obj = new JSONObject();
            obj.set("social", social);
            obj.set("game", game);
            obj.set("random", random);
            return obj;
        }

        private bool sendRequest(Account acc, RequestType type, string to)
        {
            if (type == RequestType.Unknown || to == null || !_byId.TryGetValue(to, out Account target) || target == acc
                || type == RequestType.FriendRequest && acc.player.friends.Contains(to))
                return false;
            Player me = acc.player;
            target.player.requests.Add(new RequestInfo
            {
                requestId = newId("r"),
                senderName = string.IsNullOrEmpty(me.nickname) ? me.name : me.nickname,
                farmLevel = me.builder.farmLevel,
                avatar = me.avatar,
                photo = me.photo,
                type = type,
                token = newId("t"),
                fromId = me.playerId
            });
            return true;
        }

        private bool addFriend(Account acc, string requestToken, string friendId)
        {
            RequestInfo request = acc.player.requests.Find(r => r.type == RequestType.FriendRequest && r.token == requestToken && r.fromId == friendId);
            if (request == null || !_byId.TryGetValue(friendId, out Account friend))
                return false;
            acc.player.requests.Remove(request);
            if (!acc.player.friends.Contains(friendId))
                acc.player.friends.Add(friendId);
            if (!friend.player.friends.Contains(acc.player.playerId))
                friend.player.friends.Add(acc.player.playerId);
            return true;
        }

        private JSONObject paymentId(Account acc, string productId)
        {
            bool known = _pricelist.getPaymentPurchaseById(productId) != null || productId == ProductId.InApp_StarterPack
                || productId == ProductId.InApp_SalePack || productId == ProductId.InApp_PromoSale || productId == ProductId.InApp_PiggyBank;
            if (!known)
                return null;
            string id = newId("pay");
            _payments[id] = new Payment { playerId = acc.player.playerId, productId = productId };
            JSONObject obj = new JSONObject();
            obj.set("paymentId", id);
            obj.set("shortPaymentId", id.Substring(0, id.IndexOf('-')));
            return obj;
        }

        // A store receipt as the client forms it ("google2::signature::json" or "amazon::receipt") for a payment id
        // of this player: refused unless the receipt check passes it; one receipt pays once.
        private JSONObject checkTransaction(Account acc, string paymentId, string transactionId)
        {
            JSONObject obj = new JSONObject();
            if (paymentId == null || !_payments.TryGetValue(paymentId, out Payment pay) || pay.playerId != acc.player.playerId || transactionId == null)
            {
                obj.set("success", false);
                return obj;
            }
            if (receiptCheck == null || !receiptCheck(pay.productId, transactionId))
            {
                obj.set("success", false);
                obj.set("error", "the store's signature cannot be verified");
                return obj;
            }
            if (pay.transactionId != null || _transactions.Contains(transactionId))
            {
                obj.set("success", false);
                obj.set("alreadyPurchased", true);
                return obj;
            }
            pay.transactionId = transactionId;
            _transactions.Add(transactionId);
            acc.player.pendingPayments.Add(new PendingPayment { paymentId = paymentId, productId = pay.productId });
            obj.set("success", true);
            return obj;
        }

        private bool acceptPayment(Account acc, string paymentId)
        {
            PendingPayment pending = acc.player.pendingPayments.Find(p => p.paymentId == paymentId);
            if (pending == null)
                return false;
            acc.player.pendingPayments.Remove(pending);
            Purchase purchase = _pricelist.getPaymentPurchaseById(pending.productId);
            acc.player.paymentHistory.Add(purchase != null ? purchase.price : 0);
            acc.player.lastPaymentDate = TimeUtilsMS.Now;
            if (purchase != null && purchase.gift != null)
                TransactionsPendingActionsUtils.addGift(acc.player, purchase.gift, TimeUtilsMS.Now);
            // The piggy bank's coins are paid by the client's PiggyFinishEventAction once bought out.
            if (pending.productId == ProductId.InApp_PiggyBank)
                acc.player.piggyPass++;
            return true;
        }

        // Body {validationToken, playerId, tokens, pushes} or {validationToken, playerId, pushTypeId}.
        private JSONObject push(string path, JSONObject req)
        {
            string playerId = req.getString("playerId");
            string token = req.getString("validationToken");
            if (token == null || !_sessions.TryGetValue(token, out string owner) || owner != playerId)
                return result(false, "wrong token");
            Account acc = _byId[playerId];
            if (path == "/cancelPush/")
                return result(acc.pushes.Remove(req.getString("pushTypeId") ?? ""));
            JSONArray pushes = req.getArray("pushes");
            if (pushes == null || req.getArray("tokens") == null || req.getArray("tokens").Count == 0)
                return result(false, "no pushes or device tokens");
            for (int i = 0; i < pushes.Count; i++)
            {
                JSONObject p = pushes.getObject(i);
                acc.pushes[p.getString("pushTypeId") ?? ""] = p;
            }
            return result(true);
        }
    }
}
