/*
 * Sends and reads Facebook app requests: turn requests, invites, and ask or send requests for game
 * objects. An ask or send request carries a payload built by encodePayload: a JSON object holding
 * the type and object id, encrypted by Crypto under a key derived from the app id, and marked with
 * a PL: prefix. getPendingRequestsWithPayload reads /me/apprequests through getPendingRequests,
 * then reverses that encoding with readObjectRequest and parseDecodedData. deleteRequests removes
 * handled requests one at a time, in sequence.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FacebookRequests : SocialRequests
{
    public FacebookRequests()
    {
    }

    /// <summary>
    /// Caps recipient lists at the first 50 ids; for a list of 120 ids, only ids 0 through 49 are
    /// sent and the rest are dropped.
    /// </summary>
    private List<string> prepareIds(List<string> ids)
    {
        if (ids.Count > 50)
            return ids.GetRange(0, 50);

        return ids;
    }

    /// <summary>
    /// Encoding and decoding both use this key, so a payload decodes only under the same FB.AppId
    /// and salt.
    /// </summary>
    private string getApplicationKey()
    {
        string app_prefix = FB.AppId;

        return Crypto.hash64(app_prefix + "YOUR_PAYLOAD_SALT");
    }

    private string encodePayload(string type, string object_id)
    {
        JSONObject json = new JSONObject();

        json.set("type", type);
        json.set("object", object_id);

        // readObjectRequest checks for the PL: prefix before decrypting, and ignores any payload
        // without it.
        return "PL:" + Crypto.encode(json.ToString(), getApplicationKey());
    }

    override public void sendTurnRequest(string message, List<string> ids, string request_ref, CallbackSuccess callback)
    {
        // Uses the action-type overload with OGActionType.TURN and no object id; request_ref
        // travels as the request data. The callback reports true unless the dialog was cancelled.
        FB.AppRequest(message,
            OGActionType.TURN
            , null
            , prepareIds(ids)
            , request_ref
            , string.Empty
            , delegate (IAppRequestResult result)
            {
                callback(result.Cancelled == false);
            }
        );
    }

    override public void askForObject(string message, List<string> ids, string object_id, CallbackSuccess callback)
    {
        string encoded = encodePayload("ask", object_id);

        // In this overload, filters and excluded ids are null, 50 is the recipient limit (matching
        // prepareIds), and the encrypted payload travels as the request data.
        FB.AppRequest(message,
            prepareIds(ids)
            , null
            , null
            , 50
            , encoded
            , string.Empty
            , delegate (IAppRequestResult result)
            {
                callback(result.Cancelled == false);
            }
        );
    }

    override public void sendObject(string message, List<string> ids, string object_id, CallbackSuccess callback)
    {
        string encoded = encodePayload("send", object_id);

        FB.AppRequest(message,
            prepareIds(ids)
            , null
            , null
            , 50
            , encoded
            , string.Empty
            , delegate (IAppRequestResult result)
            {
                callback(result.Cancelled == false);
            }
        );
    }

    /// <summary>
    /// Returns null when the entry or its from object is missing, so getPendingRequests skips that
    /// entry. The photo URL is built from the sender id rather than read from the response, and the
    /// first name is the text before the first space.
    /// </summary>
    private SocialRequests.Request readFBRequest(JSONObject r)
    {
        if (r == null)
            return null;

        JSONObject from = r.getObject("from");
        if (from == null)
            return null;

        SocialFriend friend = new SocialFriend();
        friend.id = from.getString("id");
        friend.name = from.getString("name");
        friend.firstName = friend.firstNameFromName;
        friend.photo = $"https://graph.facebook.com/{friend.id}/picture?type=large&width=150&height=150";

        SocialRequests.Request request = new SocialRequests.Request()
        {
            friend = friend,
            id = r.getString("id"),
            payload = r.getString("data")
        };

        return request;
    }

    override public void inviteFriends(string message, List<string> ids, CallbackSuccess callback)
    {
        // Invites carry no data payload, so they never become object requests. Here, unlike the
        // other senders, the callback may be null.
        FB.AppRequest(message,
            prepareIds(ids)
            , null
            , null
            , 50
            , null
            , null
            , delegate (IAppRequestResult result)
            {
                if (callback != null)
                    callback(result.Cancelled == false);
            }
        );
    }

    /// <summary>
    /// Without a logged-in user, returns an empty list at once without calling the Graph API. On an
    /// error response the list is also empty. At most 50 requests are fetched.
    /// </summary>
    override public void getPendingRequests(CallbackRequests callback)
    {
        if (FB.IsLoggedIn == false)
        {
            callback(new List<Request>());
            return;
        }

        Dictionary<string, string> queryParams = new Dictionary<string, string>
        {
            { "limit", "50" }
        };

        FB.API("/me/apprequests", HttpMethod.GET, delegate (IGraphResult result)
        {
            List<Request> requests = new List<Request>();

            if (result.Error == null || result.Error.Length == 0)
            {
                JSONObject response = new JSONObject(result.ResultDictionary);
                JSONArray data = response.getArray("data");

                if (data != null)
                {
                    int n = data.Count;

                    for (int i = 0; i < n; i++)
                    {
                        JSONObject r = data.getObject(i);
                        SocialRequests.Request request = readFBRequest(r);
                        if (request != null)
                            requests.Add(request);
                    }
                }
            }

            callback(requests);
        }, queryParams);
    }

    /// <summary>
    /// A missing field, or any type other than ask or send, gives null. For a decoded packet with
    /// type send and object 42, the result has mode Send and objectId 42.
    /// </summary>
    private ObjectRequest parseDecodedData(Request request, string decoded_data)
    {
        JSONObject packet = new JSONObject(decoded_data);

        string request_type = packet.getString("type");
        string object_id = packet.getString("object");

        if (request_type != null && object_id != null)
        {
            if (request_type == "ask" || request_type == "send")
            {
                ObjectRequest object_request = new ObjectRequest();

                object_request.request = request;
                object_request.objectId = object_id;
                object_request.mode = RequestMode.Ask;

                if (request_type == "send")
                    object_request.mode = RequestMode.Send;

                return (object_request);
            }
        }

        return null;
    }

    private ObjectRequest readObjectRequest(Request request)
    {
        // Payloads of five characters or fewer are ignored. Otherwise the PL: prefix is stripped
        // and the rest is decrypted; if Crypto.decode returns null, there is no object request.
        if (request != null && request.payload != null && request.payload.Length > 5)
        {
            string payload = request.payload;

            if (payload == null || payload.Length < 5)
            {
                return (null);
            }

            string prefix = payload.Substring(0, 3);

            if (prefix == "PL:")
            {
                string encoded = payload.Substring(3);
                string decoded_data = Crypto.decode(encoded, getApplicationKey());

                if (decoded_data != null)
                {
                    return (parseDecodedData(request, decoded_data));
                }
            }
        }

        return (null);
    }

    override public void getPendingRequestsWithPayload(CallbackObjectRequests callback)
    {
        getPendingRequests(delegate (List<Request> requests)
        {
            List<ObjectRequest> object_requests = new List<ObjectRequest>();

            foreach (Request request in requests)
            {
                ObjectRequest object_request = readObjectRequest(request);

                if (object_request != null)
                    object_requests.Add(object_request);
            }

            callback(object_requests);
        });
    }

    /// <summary>
    /// Fails at once when no user is logged in; otherwise sends a Graph DELETE on the request id
    /// and reports whether the result had no error.
    /// </summary>
    private void deleteRequest(Request request, CallbackSuccess callback)
    {
        if (FB.IsLoggedIn == false)
        {
            callback(false);
            return;
        }

        FB.API("/" + request.id, HttpMethod.DELETE, delegate (IGraphResult result)
        {
            if (result.Error == null || result.Error.Length == 0)
                callback(true);
            else
                callback(false);
        });
    }

    /// <summary>
    /// Deletes the first request, then recurses on a new list holding the rest, so the deletions
    /// run one after another. The result is true only if every deletion succeeded, and an empty
    /// list succeeds at once. GetRange copies, so the caller's list is left unchanged.
    /// </summary>
    override public void deleteRequests(List<Request> requests, CallbackSuccess callback)
    {
        if (requests.Count == 0)
        {
            callback(true);
            return;
        }

        Request last_request = requests[0];
        requests = requests.GetRange(1, requests.Count - 1);

        deleteRequest(last_request, delegate (bool one_success)
        {

            deleteRequests(requests, delegate (bool other_success)
            {
                callback(one_success && other_success);
            });
        });
    }
}
