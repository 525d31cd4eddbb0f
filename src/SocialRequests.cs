/*
 * Request stub covering turn requests, object gifts and asks, invites and pending-request
 * handling. Every send, ask, invite or delete reports false, and both pending queries hand back an
 * empty list. The nested types describe a request, an object request built on one, and whether the
 * object was sent or asked for.
 */
using System.Collections.Generic;
using UnityEngine;

public class SocialRequests
{
    public SocialRequests ()
    {
    }

    public virtual void sendTurnRequest (string message, List<string> ids, string request_ref, CallbackSuccess callback)
    {
        callback (false);
    }

    public delegate void CallbackObjectRequests (List<ObjectRequest> requests);

    public virtual void askForObject (string message, List<string> ids, string object_id, CallbackSuccess callback)
    {
        callback (false);
    }

    public virtual void sendObject (string message, List<string> ids, string object_id, CallbackSuccess callback)
    {
        callback (false);
    }

    public virtual void inviteFriends (string message, List<string> ids, CallbackSuccess callback)
    {
        callback (false);
    }

    /// <summary>
    /// Calls back with an empty list rather than null, so callers can loop over the result without
    /// a null check.
    /// </summary>
    public virtual void getPendingRequestsWithPayload (CallbackObjectRequests callback)
    {
        callback (new List<ObjectRequest> ());
    }

    public delegate void CallbackRequests (List<Request> requests);

    public virtual void getPendingRequests (CallbackRequests callback)
    {
        callback (new List<Request> ());
    }

    public virtual void deleteRequests (List<Request> requests, CallbackSuccess callback)
    {
        callback (false);
    }

    /// <summary>
    /// id and friend are read through the wrapped request, so reading either throws when request is
    /// null.
    /// </summary>
    public class ObjectRequest
    {
        public Request request;
        public string objectId;
        public RequestMode mode;

        public string id
        {
            get
            {
                return request.id;
            }
        }

        public SocialFriend friend
        {
            get
            {
                return request.friend;
            }
        }
    }

    public class Request
    {
        public string id;
        public SocialFriend friend;
        public string payload;
    }

    public enum RequestMode
    {
        Send = 0,
        Ask = 1
    }

    public static SocialRequests Instance = null;
}
