/*
 * Sends friend and request calls through Api.Instance.apiAuthRequest, so each carries the session
 * token, player id and queued pending actions. Each method builds a small JSON payload, then
 * reduces the reply to a success flag or a decoded friends list. When offline, callbacks fail at
 * once without a request.
 */
using System.Collections.Generic;
using Sources.Platform.Social;
using Sources.Platform.Social.Requests;

public class ApiFriends
{

	public delegate void CallbackFriendsList(bool success, FriendsList players);

	/// <summary>
	/// playersList is null whenever success is false.
	/// </summary>
	public void getFriendsInfoByServiceIds(List<string> ids, CallbackFriendsList callback)
	{
		JSONObject request = new JSONObject();
		request.set("ids", JSONArray.toArray(ids));

		Api.CallbackApi apiCallback = delegate(bool success, JSONType result, Api.ApiRequestStatus status)
		{
			FriendsList playersList = null;
			if (success)
			{
				JSONObject response = result.toObject();
				playersList = JSONObject.read<FriendsList>(response);
			}
			callback(success, playersList);
		};

		Api.Instance.apiAuthRequest(Api.LONG_TIMEOUT, "/play/friends2/", request, apiCallback);
	}

	public void sendRequest(RequestType type, string toId, CallbackSuccess callback)
	{
		JSONObject request = new JSONObject();
		// The request type is sent as its integer value.
		request.set("type", (int )type);
		request.set("to", toId);


		Api.CallbackApi apiCallback = delegate(bool success, JSONType result, Api.ApiRequestStatus status)
		{
			callback(success);
		};

		Api.Instance.apiAuthRequest(Api.LONG_TIMEOUT, "/play/request/send/", request, apiCallback);

	}

    public void deleteFriend(string friendId, CallbackSuccess callback)
    {
        JSONObject request = new JSONObject();
        request.set("friendId", friendId);

        Api.CallbackApi apiCallback = delegate(bool success, JSONType result, Api.ApiRequestStatus status)
        {
            callback(success);
	    };

        Api.Instance.apiAuthRequest(Api.LONG_TIMEOUT, "/play/request/friend/delete/", request, apiCallback);

    }

	private static ApiFriends _instance = null;
	public static ApiFriends Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ApiFriends();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Success means the backend reported "friendAdded"; the request token and the sender's id come
	/// from the incoming RequestInfo.
	/// </summary>
	public void addFriend(RequestInfo request, CallbackSuccess callback)
	{
		JSONObject data = new JSONObject();
		data.set("requestToken", request.token);
		data.set("friendId", request.fromId);

		Api.CallbackApi handler = delegate (bool success, JSONType result, Api.ApiRequestStatus status)
		{
			if(!success || result is null)
			{
				callback(false);
				return;
			}

			JSONObject o = result.toObject();
			callback(o.getBool("friendAdded"));
		};

		Api.Instance.apiAuthRequest(Api.LONG_TIMEOUT, "/play/request/friend/add/", data, handler);
	}
}
