/*
 * Friend-list stub: both init methods report failure and both friend lists are empty. An id counts
 * as external when its prefix matches the one Social.init stored.
 */
using System.Collections.Generic;
using UnityEngine;

public class SocialFriends
{
    public SocialFriends ()
    {
    }

    public virtual void initFriends (CallbackSuccess callback)
    {
        callback (false);
    }

    public virtual void initInvitableFriends (CallbackSuccess callback)
    {
        callback (false);
    }

    /// <summary>
    /// Returns a new empty list on every read, so a caller that changes one copy never affects
    /// later reads.
    /// </summary>
    public virtual List<SocialFriend> gameFriends
    {
        get
        {
            return new List<SocialFriend> ();
        }
    }

    public virtual List<SocialFriend> invitableFriends
    {
        get
        {
            return new List<SocialFriend> ();
        }
    }

    public virtual bool isExternalSocialId (string id)
    {
        return SocialFriend.getSocialPrefix (id) == SocialFriend.socialIdPrefix;
    }

    public static SocialFriends Instance = null;
}
