/*
 * Connects the game to its backend by posting JSON through the apiRequest coroutine, which
 * EachSecond starts, and reporting a success flag, a JSON payload and an ApiRequestStatus.
 * Authentication posts the device identity, plus the social identity when there is one, to /auth/
 * and keeps the session token in memory and the auth token in KeyValue. It must run first, because
 * later authorized calls send that token and currentPlayer's id. Those calls and authentication
 * take queued pending actions into the request, then return them to the queue or confirm them from
 * the reply, which may also replace currentPlayer. ApiAuth builds the loading task tree that
 * starts all of this, and on relogin resets every manager before building it again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Collections;
using Sources;
using Sources.Backend;
using Sources.Economics.Transactions;
using Sources.Platform;
using Sources.Platform.Social;
using Sources.Platform.Social.Requests;
using Sources.Platform.Social.Routes;
using Sources.api.entities;
using Sources.Backend.PendingActions;
using Sources.GameEvents.BackendEvents;

public class Api
{
	/// <summary>
	/// Session token from the last successful auth reply; set to empty by offline auth, and the
	/// push methods refuse to send while it is empty.
	/// </summary>
	private string _token;

	/// <summary>
	/// When the reply comes from apiRequest, json is never null, because an empty object stands in
	/// for a missing result; success is false on network error or timeout.
	/// </summary>
	public delegate void CallbackApi(bool success, JSONType json, ApiRequestStatus requestStatus);

	/// <summary>
	/// Distinguishes transport failures from replies, so approvePendingActionsDelivery can skip its
	/// missing-result report for network errors and timeouts.
	/// </summary>
	public enum ApiRequestStatus
	{
		Unknown = 0,
		NetworkTimeout = 1,
		NetworkError = 2,
		DetectedOffline = 3,
		DataReceivedValidJson = 4,
		DataReceivedWrontData = 5,
	}

	/// <summary>
	/// Auth, merge and play calls use LONG_TIMEOUT; the push scheduling calls use
	/// BACKGROUND_ACTION_TIMEOUT.
	/// </summary>
	public const float SHORT_TIMEOUT = 8f;
	public const float LONG_TIMEOUT = 30.0f;
	public const float BACKGROUND_ACTION_TIMEOUT = 120.0f;
	/// <summary>
	/// KeyValue key for the persisted auth token, which outlives _token across restarts.
	/// </summary>
	private const string STORAGE_AUTH_TOKEN = "auth.token";
	/// <summary>
	/// Provider ids sent to the backend in place of the client-side "device" and "facebook" ids.
	/// </summary>
	private const string BACKEND_DEVICE_ID = "dv";
	private const string BACKEND_FB_ID = "fb";
	private static Api instance;

	/// <summary>
	/// Starts as a fresh Player so currentPlayer is never null before authentication.
	/// </summary>
	private Player _current_player = new Player();
	public bool isOnline { get; private set; }

	private PromoGames _promo = new PromoGames();

	public SignalPlayer signalPlayerUpdated = new SignalPlayer();

	private Api()
	{
		BackendEventsManager.Instance.init();
	}

	public Player currentPlayer
	{
		get
		{
			return _current_player;
		}
		// Marks the player as the local one and converts its times to local time only when it is
		// not already local, so they are not shifted twice. ApiPendingActions gets the player
		// before listeners are signalled.
		set
		{
			_current_player = value;

			_current_player.isMe = true;

			if (!_current_player.isLocalTime)
			{
				_current_player.convertToLocalTime(_current_player.lastUpdateTime, TimeUtilsMS.Now);
			}

			ApiPendingActions.Instance.updatePlayer(_current_player);
			signalPlayerUpdated.Invoke(_current_player);
		}
	}

	/// <summary>
	/// For changes made in place on the current player, which do not pass through the setter.
	/// </summary>
	public void notifyPlayerUpdated()
	{
		signalPlayerUpdated.Invoke(_current_player);
	}

	public PromoGames promoGames
	{
		get
		{
			return _promo;
		}
	}

	/// <summary>
	/// Each read goes to KeyValue, and each write is flushed at once, so the value survives a
	/// crash.
	/// </summary>
	private string authToken
	{
		get
		{
			return KeyValue.readString(STORAGE_AUTH_TOKEN);
		}
		set
		{
			KeyValue.writeString(STORAGE_AUTH_TOKEN, value);
			KeyValue.flush();
		}
	}

	public bool hasAuthorizedAtLeastOnce()
	{
		return !string.IsNullOrEmpty(authToken);
	}

	public void resetAuthToken()
	{
		authToken = string.Empty;
	}

	/// <summary>
	/// Fills language and country only where they are null, keeping values already set; the list
	/// items are changed in place and the same list is returned.
	/// </summary>
	private List<SocialAuthData> prepareAuthData(List<SocialAuthData> data)
	{
		string language_id = Translation.Instance.language;
		string region_id = PreciseLocale.GetRegion().ToLower();
		foreach (SocialAuthData d in data)
		{
			d.userLanguage ??= language_id;
			d.userCountry ??= region_id;
		}
		return data;
	}

	public string getSupportedLanguage()
	{
		return Translation.Instance.language;
	}

	/// <summary>
	/// Replaces _promo only when the reply has a "promo" key; otherwise the previous value stays.
	/// </summary>
	private void readPromoInfo(JSONObject response)
	{
		if (response.hasKey("promo"))
		{
			_promo = JSONObject.read<PromoGames>(response.getObject("promo"));
		}
	}

	/// <summary>
	/// Events are read from the reply's "data" object. A non-empty list updates the active events
	/// against the player's lastUpdateTime. An empty or unreadable list removes them all. A missing
	/// key leaves them untouched.
	/// </summary>
	private void readBackendEvents(JSONObject rawResponse)
	{
		JSONObject data = rawResponse.getObject("data");
		if(data is null)
		{
			return;
		}

		if (data.hasKey("backendEvents"))
		{
			List<BackendEventData> events = JSONArray.read<BackendEventData>(data.getArray("backendEvents"));
			if (events is not null && events.Count > 0)
			{
				BackendEventsManager.Instance.updateActiveEvents(events, _current_player.lastUpdateTime, TimeUtilsMS.Now);
			}
			else
			{
				BackendEventsManager.Instance.removeAllActiveEvents();
			}
		}
	}

	/// <summary>
	/// Returns null unless a "player" object decodes to a player with a non-empty playerId;
	/// updatePlayer ignores that null.
	/// </summary>
	private Player readPlayerFromResponse(JSONObject response)
	{
		if (response.hasKey("player"))
		{
			JSONObject objPlayer = response.getObject("player");
			if (objPlayer is not null)
			{
				Player p = JSONObject.read<Player>(objPlayer);
				if (p.playerId is not null && p.playerId.Length > 0)
				{
					return p;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Saves the pricelist only when the key is present and decodes.
	/// </summary>
	private void readPricelistFromResponse(JSONObject response)
	{
		if (response.hasKey("pricelist"))
		{
			JSONObject pricelistObj = response.getObject("pricelist");
			if(pricelistObj is not null)
			{
				PurchasesFromBackend pricelist = JSONObject.read<PurchasesFromBackend>(pricelistObj);
				if(pricelist is not null)
				{
					PricelistManager.Instance.saveNewPricelistFromBackend(pricelist);
				}
			}
		}
	}

	/// <summary>
	/// The player is also stored as the offline player, so a later offline start reuses the latest
	/// profile. The level-up log sends level.Count + 1; for example, 12 entries log 13.
	/// </summary>
	private void updatePlayer(Player player)
	{
		if (player != null)
		{
			ApiOnline.offlinePlayer = player;
			currentPlayer = player;

			Statistics2.logLevelUp(currentPlayer.level.Count + 1);
		}
	}

	/// <summary>
	/// Reports false when "data" is missing, "player" is missing or the token is empty. isOnline
	/// and _token change only after these checks pass. The player itself is not read here;
	/// approvePendingActionsDelivery applies it. Promo and pricelist are read from "data", not from
	/// the root.
	/// </summary>
	private void initFromServerResponse(JSONObject rawResponse, CallbackSuccess callback)
	{
		JSONObject playerObj = rawResponse.getObject("player");
		JSONObject data = rawResponse.getObject("data");
		if (data == null)
		{
			callback(false);
			return;
		}

		string token = data.getString("token");
		if (playerObj == null || string.IsNullOrEmpty(token))
		{
			callback(false);
			return;
		}

		isOnline = true;
		_token = token;

		string auth_token = data.getString("a_token");
		if(auth_token is not null && auth_token.Length > 0)
		{
			// Only a non-empty a_token overwrites the stored one, so a reply without it keeps the
			// earlier token.
			authToken = auth_token;
		}

		readPromoInfo(data);

		readPricelistFromResponse(data);

		callback(true);
	}

	/// <summary>
	/// Reuses ApiOnline.offlinePlayer or creates one, and clears _token so the calls that need a
	/// session refuse to send.
	/// </summary>
	public void authenticateOffline(CallbackVoid callback)
	{
		Player player = ApiOnline.offlinePlayer;
		if (player == null)
		{
			player = ApiOnline.createOfflinePlayer();
			Debug.Log("[ONLINE] Create new offline player");
		}
		else
		{
			Debug.Log("[ONLINE] Use previous player");
		}

		isOnline = false;
		_token = "";
		updatePlayer(player);
		callback();
	}

	/// <summary>
	/// Copies the entry so the providerId renaming below does not alter the caller's list, which
	/// can hold the social data that ApiAuth keeps.
	/// </summary>
	SocialAuthData copyData(SocialAuthData data)
	{
		return new SocialAuthData()
		{
			providerId = data.providerId,
			token = data.token,
			userCountry = data.userCountry,
			userId = data.userId,
			userLanguage = data.userLanguage
		};
	}

	/// <summary>
	/// Returns a renamed copy of the first "device" entry, or null if there is none.
	/// </summary>
	SocialAuthData getDeviceInfo(List<SocialAuthData> data)
	{
		foreach (SocialAuthData d in data)
		{
			if (d.providerId == "device")
			{
				SocialAuthData n = copyData(d);
				n.providerId = BACKEND_DEVICE_ID;
				return n;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns a renamed copy of the first "facebook" entry, or null if there is none.
	/// </summary>
	SocialAuthData getVerifiedServiceInfo(List<SocialAuthData> data)
	{
		foreach (SocialAuthData d in data)
		{
			if (d.providerId == "facebook")
			{
				SocialAuthData n = copyData(d);
				n.providerId = BACKEND_FB_ID;
				return n;
			}
		}
		return null;
	}

	/// <summary>
	/// getAuthData always adds a device entry, so idDevice is always sent; idService is sent only
	/// when social data is given. The platform is always "android".
	/// </summary>
	private JSONObject getAuthRequestData(SocialAuthData fbData)
	{
		List<SocialAuthData> AUTH_DATA = ApiLoading.getAuthData(fbData);
		AUTH_DATA = prepareAuthData(AUTH_DATA);
		JSONObject data = new JSONObject();
		SocialAuthData deviceData = getDeviceInfo(AUTH_DATA);
		SocialAuthData serviceData = getVerifiedServiceInfo(AUTH_DATA);

		JSONObject auth = new JSONObject();
		if (deviceData != null)
		{
			auth.set("idDevice", deviceData.toJSON());
		}
		if (serviceData != null)
		{
			auth.set("idService", serviceData.toJSON());
		}

		data.set("auth", auth);
		data.set("player", new JSONObject());

		string auth_token = authToken;
		if(auth_token is not null && auth_token.Length > 0)
		{
			data.set("a_token", authToken);
		}

		data.set("platform", "android");

		return data;
	}

	/// <summary>
	/// The whole reply root is used (extractData false) because the token sits under "data" and the
	/// player sits at the root. On failure the actions go back to the queue. On success, init runs,
	/// and in its callback the actions are settled, the player is applied, backend events are read,
	/// and the caller is called. Because init calls back synchronously, onSuccessAuth runs after
	/// the caller's callback, and it runs even when init fails.
	/// </summary>
	public void authenticate(SocialAuthData fbAuthData, CallbackSuccess callback)
	{
		JSONObject data = getAuthRequestData(fbAuthData);
		List<PendingAction> pendingActions = appendPendingActionsToRequiest(data);

		CallbackApi capi = delegate (bool success, JSONType json, ApiRequestStatus requestStatus)
		{
			if (!success)
			{
				approvePendingActionsDelivery("/auth/", pendingActions, json.toObject(), requestStatus);
				callback(false);
				return;
			}

			JSONObject response = json.toObject();
			initFromServerResponse(response, delegate (bool initSuccess)
			{
				approvePendingActionsDelivery("/auth/", pendingActions, response, requestStatus);
				readBackendEvents(response);
				callback(initSuccess);
			});

			SocialEnsureProfilesMergedRoute.onSuccessAuth(fbAuthData);
		};

		RequestParameters requestParameters = new RequestParameters
		{
			extractData = false
		};
		EachSecond.startCoroutine(apiRequest(LONG_TIMEOUT, "/auth/", data, capi, requestParameters));
	}

	/// <summary>
	/// With extractData true the merge result is decoded from the reply's "data"; on failure the
	/// callback gets null.
	/// </summary>
	private void makeMergeRequest(JSONObject request, string url, CallbackMergeProfileResult callback)
	{
		CallbackApi capi = delegate (bool success, JSONType result, ApiRequestStatus status)
		{
			if (!success)
			{
				callback(false, null);
				return;
			}
			JSONObject response = result.toObject();
			MergeProfileResult mergeResult = JSONObject.read<MergeProfileResult>(response);
			callback(true, mergeResult);
		};

		RequestParameters requestParameters = new RequestParameters
		{
			extractData = true
		};
		EachSecond.startCoroutine(apiRequest(LONG_TIMEOUT, url, request, capi, requestParameters));
	}

	public void softProfileMerge(SocialAuthData fbAuthData, CallbackMergeProfileResult callback)
	{
		JSONObject data = getAuthRequestData(fbAuthData);
		makeMergeRequest(data, "/auth-soft-merge/", callback);
	}

	public void hardProfileMerge(SocialAuthData fbAuthData, MergeProfileDiff preferedPlayer, CallbackMergeProfileResult callback)
	{
		JSONObject data = getAuthRequestData(fbAuthData);
		// preferId tells the backend which of the two profiles to keep.
		data.set("preferId", preferedPlayer.playerId);

		makeMergeRequest(data, "/auth-hard-merge/", callback);
	}

	/// <summary>
	/// overrideApiUrl replaces GameConfig.ApiUrl when it is non-empty; extractData picks "data"
	/// rather than the root; appendTime adds the t and r query values.
	/// </summary>
	public class RequestParameters
	{
		public string overrideApiUrl = null;
		public bool extractData = true;
		public bool appendTime = true;
	}

	/// <summary>
	/// Status is chosen in this order: a transport error gives NetworkError, then a timeout gives
	/// NetworkTimeout, otherwise the reply is parsed. A parsed reply gives DataReceivedValidJson
	/// when it has a "success" key and DataReceivedWrontData when it does not. For example, a
	/// timeout yields success false, an empty result object and NetworkTimeout.
	/// </summary>
	private IEnumerator apiRequest(float timeout, string url, JSONObject data, CallbackApi callback, RequestParameters config)
	{
		ApiRequestStatus requestStatus = ApiRequestStatus.Unknown;

		string o_data = data.ToString();
		string apiUrl = string.IsNullOrEmpty(config.overrideApiUrl) ? GameConfig.ApiUrl : config.overrideApiUrl;
		string call_url = apiUrl + url;
		if(config.appendTime)
		{
			// The current time and a random value make every URL distinct.
			call_url += "?t=" + TimeUtilsMS.Now.ToString() + "&r=" + UnityEngine.Random.value;
		}

		UTF8Encoding encoding = new UTF8Encoding();
		byte[] raw_data = encoding.GetBytes(o_data);
		Dictionary<string, string> postHeader = new Dictionary<string, string>();
		postHeader.Add("Content-Type", "text/json");

		bool success = false;
		JSONType result = null;

		TimeoutWWW request = new TimeoutWWW(call_url, raw_data, postHeader, timeout);
		yield return request;

		if (request.error != null)
		{
			Debug.LogWarning("Request error: " + request.error + " " + call_url);
			requestStatus = ApiRequestStatus.NetworkError;
		}
		else if (request.timedOut)
		{
			Debug.LogWarning("Request timeout: " + call_url);
			requestStatus = ApiRequestStatus.NetworkTimeout;
		}
		else
		{
			string str = encoding.GetString(request.bytes);
			JSONObject serverResponse = new JSONObject(str);
			success = serverResponse.getBool("success");

			// When extractData is true and success is false, result stays null and becomes an
			// empty object below, so the failure payload is dropped.
			if(success && config.extractData)
			{
				result = serverResponse.get("data");
			}

			if (serverResponse.hasKey("success"))
			{
				requestStatus = ApiRequestStatus.DataReceivedValidJson;
			}
			else
			{
				requestStatus = ApiRequestStatus.DataReceivedWrontData;
			}

			if (!config.extractData)
			{
				result = new JSONType(serverResponse.root);
			}
		} // if response OK

		// The callback always receives a non-null result, and a status of Unknown is never passed
		// on.
		if (result == null)
		{
			result = JSONType.createEmptyObject();
			if(requestStatus is ApiRequestStatus.Unknown)
			{
				requestStatus = ApiRequestStatus.DataReceivedWrontData;
			}
		}

		callback(success, result, requestStatus);
	}

	/// <summary>
	/// Removes every queued action from ApiPendingActions; from here on they exist only in the
	/// returned list until approvePendingActionsDelivery settles them. With no actions, "pa" is
	/// left out.
	/// </summary>
	private List<PendingAction> appendPendingActionsToRequiest(JSONObject req)
	{
		req.set("time", TimeUtilsMS.Now);
		List<PendingAction> pendingActions = ApiPendingActions.Instance.takePendingActions();
		if(pendingActions is not null && pendingActions.Count > 0)
		{
			req.set("pa", JSONArray.toArray(pendingActions));
		}
		return pendingActions;
	}

	/// <summary>
	/// When actions were sent, a "pa" of true confirms them and a "pa" of false returns them to the
	/// queue under url. A missing "pa" also returns them and logs an exception, unless offline or
	/// after a network failure. An empty non-null list is confirmed. Any "player" in the reply then
	/// replaces currentPlayer.
	/// </summary>
	private void approvePendingActionsDelivery(string url, List<PendingAction> actions, JSONObject result, ApiRequestStatus requestStatus)
	{
		if (actions is not null && actions.Count > 0)
		{
			bool paSuccess = false;
			if (result is not null && result.hasKey("pa"))
			{
				bool status = result.getBool("pa");
				if (!status)
				{
					ApiPendingActions.Instance.returnPendingActions(actions, url);
				}
				else
				{
					ApiPendingActions.Instance.confirmDelivery();
				}
				paSuccess = true;
			}
			if (!paSuccess)
			{
				if (ApiOnline.isOnline
					&& requestStatus is not ApiRequestStatus.NetworkError
					&& requestStatus is not ApiRequestStatus.NetworkTimeout)
				{
					Debug.LogException(new System.SystemException("[PendingAction] backend has not returned PA result at url: " + url + " status::" + requestStatus));
				}
				ApiPendingActions.Instance.returnPendingActions(actions, url);
			}
		}
		else if (actions is not null)
		{
			ApiPendingActions.Instance.confirmDelivery();
		}

		if (result is not null && result.hasKey("player"))
		{
			Player player = readPlayerFromResponse(result);
			updatePlayer(player);
		}
	}

	/// <summary>
	/// When ApiOnline reports offline, this fails at once with DetectedOffline and takes no pending
	/// actions. Otherwise it wraps data with the token and player id, settles the actions from the
	/// reply root, and passes on only the reply's "data" or an empty object.
	/// </summary>
	public void apiAuthRequest(float timeout, string url, JSONObject data, CallbackApi callback)
	{
		if (!ApiOnline.isOnline)
		{
			callback(false, JSONType.createEmptyObject(), ApiRequestStatus.DetectedOffline);
			return;
		}

		JSONObject request = new JSONObject();
		request.set("token", _token);
		request.set("playerId", currentPlayer.playerId);
		request.set("data", data);

		List<PendingAction> pendingActions = appendPendingActionsToRequiest(request);

		CallbackApi capi = delegate (bool success, JSONType json, ApiRequestStatus status)
		{
			JSONObject result = json.toObject();

			approvePendingActionsDelivery(url, pendingActions, result, status);

			JSONType responseData = null;
			if (result is not null)
			{
				responseData = result.get("data");
			}
			if (responseData is null)
			{
				responseData = JSONType.createEmptyObject();
			}
			callback(success, responseData, status);
		};

		RequestParameters requestParameters = new RequestParameters
		{
			extractData = false
		};

		EachSecond.startCoroutine(apiRequest(timeout, url, request, capi, requestParameters));
	}

	/// <summary>
	/// Differs from apiAuthRequest: it sends no pending actions, adds no time query, and uses
	/// apiUrl as the base.
	/// </summary>
	public void apiAuthRequestExternal(float timeout, string apiUrl, string url, JSONObject data, CallbackApi callback)
	{
		if (!ApiOnline.isOnline)
		{
			callback(false, JSONType.createEmptyObject(), ApiRequestStatus.DetectedOffline);
			return;
		}

		JSONObject request = new JSONObject();
		request.set("token", _token);
		request.set("playerId", currentPlayer.playerId);
		request.set("data", data);

		CallbackApi capi = delegate (bool success, JSONType json, ApiRequestStatus status)
		{
			JSONObject result = json.toObject();
			JSONType responseData = null;
			if (result is not null)
			{
				responseData = result.get("data");
			}
			if (responseData is null)
			{
				responseData = JSONType.createEmptyObject();
			}
			callback(success, responseData, status);
		};

		RequestParameters requestParameters = new RequestParameters
		{
			extractData = false,
			overrideApiUrl = apiUrl,
			appendTime = false
		};

		EachSecond.startCoroutine(apiRequest(timeout, url, request, capi, requestParameters));
	}

	public void resetProgress(CallbackSuccess callback)
	{
		JSONObject data = new JSONObject();
		CallbackApi capi = delegate(bool success, JSONType json, ApiRequestStatus status)
		{
			callback(success);
		};
		Instance.apiAuthRequest(LONG_TIMEOUT, "/play/reset-progress/", data, capi);
	}

	/// <summary>
	/// valid is true only when the transport succeeded and the reply root's "success" is true.
	/// </summary>
	public void apiPing(float timeout, CallbackSuccess callback)
	{
		JSONObject data = new JSONObject();
		CallbackApi capi = delegate(bool success, JSONType json, ApiRequestStatus status)
		{
			bool valid = false;
			if (success)
			{
				JSONObject obj = json.toObject();
				if (obj is not null)
				{
					if (obj.getBool("success"))
					{
						valid = true;
					}
				}
			}
			callback(valid);
		};

		RequestParameters requestParameters = new RequestParameters
		{
			extractData = false
		};

		EachSecond.startCoroutine(apiRequest(timeout, "/ping/", data, capi, requestParameters));
	}

	public void scheduleNotification(PushNotification pushNotification, CallbackSuccess callback)
	{
		List<PushNotification> notifications = new List<PushNotification>();
		notifications.Add(pushNotification);
		scheduleNotifications(notifications, callback);
	}

	/// <summary>
	/// Needs both the device push token and a session token. It reports true as soon as the request
	/// is started; a later failure is only logged. The device token is sent with the "gp::" prefix.
	/// </summary>
	public void scheduleNotifications(IEnumerable<PushNotification> pushNotifications, CallbackSuccess callback)
	{
		string token = MireRaNative.Instance.getPushNotificationToken();
		Debug.Log("[PushNotifications] scheduleNotifications with token: " + token);
		if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(_token))
		{
			callback(false);
			return;
		}


		string prefix = string.Empty;
		prefix = "gp::";
		List<string> tokens = new List<string>()
		{
			prefix + token
		};
		JSONArray pushArray = new JSONArray();
		foreach (PushNotification push in pushNotifications)
		{
			pushArray.Add(push.toJSON());
		}

		JSONObject notifications = new JSONObject();
		notifications.set("validationToken", _token);
		notifications.set("playerId", currentPlayer.playerId);
		notifications.set("tokens", JSONArray.toArray(tokens));
		notifications.set("pushes", pushArray);

		CallbackApi capi = delegate (bool success, JSONType json, ApiRequestStatus status)
		{
			if (!success)
			{
				Debug.LogWarning("[Push] push notification schedule failed");
			}
		};

		RequestParameters requestParameters = new RequestParameters
		{
			extractData = false,
			overrideApiUrl = GameConfig.NotificationApiUrl
		};

		EachSecond.startCoroutine(apiRequest(BACKGROUND_ACTION_TIMEOUT, "/planPush/", notifications, capi, requestParameters));
		callback(true);
	}

	/// <summary>
	/// Like scheduleNotifications: it reports true once the request starts and only logs a failure.
	/// </summary>
	public void cancelNotification(string pushTypeId, CallbackSuccess callback)
	{
		string token = MireRaNative.Instance.getPushNotificationToken();
		Debug.Log("[PushNotifications] cancelNotification with token: " + token);
		if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(_token))
		{
			callback(false);
			return;
		}



		JSONObject notifications = new JSONObject();
		notifications.set("validationToken", _token);
		notifications.set("playerId", currentPlayer.playerId);
		notifications.set("pushTypeId", pushTypeId);

		CallbackApi capi = delegate (bool success, JSONType json, ApiRequestStatus status)
		{
			if (!success)
			{
				Debug.LogWarning("[Push] push cancel failed");
			}
		};

		RequestParameters requestParameters = new RequestParameters
		{
			extractData = false,
			overrideApiUrl = GameConfig.NotificationApiUrl
		};

		EachSecond.startCoroutine(apiRequest(BACKGROUND_ACTION_TIMEOUT, "/cancelPush/", notifications, capi, requestParameters));
		callback(true);
	}

	/// <summary>
	/// Clears the stored token through Instance, then drops the singleton, so the next Instance
	/// builds a new Api with an empty player and no session token.
	/// </summary>
	public static void relogin()
	{
		Instance.authToken = "";
		instance = null;
	}

	public static Api Instance
	{
		get
		{
			if (instance == null)
				instance = new Api();

			return instance;
		}
	}
}

/// <summary>
/// fbData is static, so the social login data stays the same across every ApiAuth and is what
/// ApiLoading authenticates with.
/// </summary>
public class ApiAuth
{
	private static SocialAuthData fbData = null;
	public static SocialAuthData getFbData()
	{
		return fbData;
	}
	public static void setFbData(SocialAuthData newFbData)
	{
		fbData = newFbData;
	}

	public bool isSocialLoggedIn
	{
		get
		{
			return fbData != null;
		}
	}

	private LoadingScene _scene = null;


	private bool _social_supported = false;
	public bool isSocialSupported
	{
		get
		{
			return _social_supported;
		}
	}

	/// <summary>
	/// When SDK init fails, fbData is left as it was; otherwise the SDK's current login data
	/// replaces it before the callback.
	/// </summary>
	private void checkSocialNetworkStatus(CallbackVoid callback)
	{
		//Сначала подключим соц сеть
		SocialAuthenticate.Instance.initSDK(delegate (bool status)
		{
			_social_supported = status;
			if (!status)
			{
				callback();
			}
			else
			{
				SocialAuthenticate.Instance.isLoggedIn(delegate (SocialAuthData data)
				{
					setFbData(data);
					callback();
				});
			}
		});
	}

	#region Loading Tasks

	/// <summary>
	/// A new ApiLoading for each task, so callback state is not shared between runs.
	/// </summary>
	LoadingTask getServerAuthenticateTask()
	{
		ApiLoading loader = new ApiLoading();
		return LoadingTaskSimple.create(loader.performApiAuth);
	}

	LoadingTask getResourcesParallelTasks()
	{
		LoadingTaskList loadingTasks = new LoadingTaskList();
		loadingTasks.addTask(LoadGame.getPrefabLoadingTask(), 20);
		loadingTasks.addTask(Sources.World.Map.Viewer.WorldHolder.Instance.getLoadingTask(), 55);
		loadingTasks.addTask(Sources.Builder.RulesManager.Instance.getLoadingTask(), 5);
		loadingTasks.addTask(BasicAnimation.loadAnimations(), 5);

		return loadingTasks;
	}

	/// <summary>
	/// Online check, merge check, server auth and friends loading are added in that order; the
	/// numbers go with each task into the list.
	/// </summary>
	LoadingTask getServerConnectionTasks()
	{
		LoadingTaskList apiConnectionTasks = new LoadingTaskList();
		apiConnectionTasks.addTask(ApiOnline.loadingCheckOnline(), 49);
		apiConnectionTasks.addTask(SocialEnsureProfilesMergedRoute.getSocialEnsureProfileMergedLoadingTask(), 1);
		apiConnectionTasks.addTask(getServerAuthenticateTask(), 49);
		apiConnectionTasks.addTask(FriendsManager.Instance.getLoadFriendsInBackgroundTask(), 1);
		return apiConnectionTasks;
	}

	/// <summary>
	/// The connection tasks and the resource tasks are combined in a LoadingTaskParallel.
	/// </summary>
	LoadingTask getMainLoadingTask()
	{
		LoadingTaskParallel authParallelTasks = new LoadingTaskParallel(getServerConnectionTasks(), getResourcesParallelTasks());
		return authParallelTasks;
	}

	/// <summary>
	/// Launcher, consent prompt, main loading, game init, consent wait, then the caller's final
	/// task.
	/// </summary>
	LoadingTask getLoadingTask(LoadingTask finalTask)
	{
		LoadingTaskList loadingTasks = new LoadingTaskList();
		loadingTasks.addTask(Launcher.getLoadingTask(), 9);
		loadingTasks.addTask(Sources.PopUps.TermsOfServicePopUp.EnsureTermsOfServiceRoute.showConsentLoadingTask(), 1);
		loadingTasks.addTask(getMainLoadingTask(), 50);
		loadingTasks.addTask(LoadGame.getInitGameTask(), 10);
		loadingTasks.addTask(Sources.PopUps.TermsOfServicePopUp.EnsureTermsOfServiceRoute.waitForConsentLoadingTask(), 1);
		loadingTasks.addTask(finalTask, 19);
		return loadingTasks;
	}

	#endregion

	/// <summary>
	/// Uses _scene, which startAuth sets, so startAuth must run first.
	/// </summary>
	private void authenticateUsingData(LoadingTask finalTask, CallbackVoid callback)
	{
		LoadingTask loadingTask = getLoadingTask(finalTask);
		_scene.runLoadingTask(loadingTask, delegate
		{
			callback();
		});
	}

	/// <summary>
	/// Clears the token and every manager's state before loading again. The first loading task
	/// hands over a new scene, and _scene is set from it before the new tree runs on that scene.
	/// </summary>
	public void reAuthenticateUsingData(LoadingTask finalTask, CallbackVoid callback)
	{
		// Clear the cache before relogin
		Api.Instance.resetAuthToken();
		Api.relogin();
		Sources.Economics.Boosters.BoosterManager.relogin();
		Sources.Economics.Coins.CoinsManager.relogin();
		Sources.Economics.PiggyEvent.PiggyEventManager.relogin();
		Sources.Economics.Experience.ExperienceManager.relogin();
		Sources.Economics.Crystals.CrystalsManager.relogin();
		FriendsManager.relogin();
		RequestsManager.relogin();
		LevelManager.relogin();
		Sources.Economics.Lives.LifeManager.relogin();
		PaymentsManager.relogin();
		Sources.Platform.Analytics.AnalyticsManager.relogin();
		Sources.Economics.DailyBonus.DailyBonusManager.relogin();
		Sources.Economics.Sales.SaleManager.relogin();
		PricelistManager.relogin();
		Sources.Economics.GrowUpEvent.GrowUpEventManager.relogin();
		Sources.GameEvents.BonusCollection.BonusCollectionManager.relogin();

		LoadingTask loadingTask = LoadingScene.getLoadingTask(delegate(LoadingScene scene) { _scene = scene; });
		LoadingTaskExecutor.execute(loadingTask, delegate {

			LoadingTask newLoadingTask = getLoadingTask(finalTask);
			_scene.runLoadingTask(newLoadingTask, callback);
		});
	}

	/// <summary>
	/// The social data is static and is not cleared here, so the next auth reuses it.
	/// </summary>
	public void reAuthenticateWithSameData(LoadingTask finalTask, CallbackVoid callback)
	{
		reAuthenticateUsingData(finalTask, callback);
	}

	/// <summary>
	/// These only change the stored social data; no authentication runs until a reAuthenticate
	/// call.
	/// </summary>
	public void makeSocialLoggenIn(SocialAuthData newFbData)
	{
		setFbData(newFbData);
	}
	public void makeSocialLoggedOut()
	{
		setFbData(null);
	}

	public void onSocialNetwordDataReady(LoadingTask finalTask, CallbackVoid callback)
	{
		authenticateUsingData(finalTask, callback);
	}

	/// <summary>
	/// Entry point: store the scene, check the social SDK, then run the full loading tree.
	/// </summary>
	public void startAuth(LoadingScene loading_scene, LoadingTask finalTask, CallbackVoid callback)
	{
		_scene = loading_scene;
		checkSocialNetworkStatus(delegate () {
			onSocialNetwordDataReady(finalTask, callback);
		});

	}

	private static ApiAuth _instance = null;
	public static ApiAuth Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ApiAuth();
			}
			return _instance;
		}
	}
}
