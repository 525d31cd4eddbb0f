/*
 * Factory for the social features: init stores each feature object it returns in that feature's
 * static Instance field, and this base factory returns null for all of them.
 */
using UnityEngine;

public class Social
{
    public Social ()
    {
    }

    public virtual SocialAuthenticate getAuthenticate ()
    {
        return null;
    }

    public virtual SocialFriends getFriends ()
    {
        return null;
    }

    public virtual SocialRequests getRequests ()
    {
        return null;
    }

    public virtual SocialShare getShare ()
    {
        return null;
    }

    public virtual string getSocialIdPrefix ()
    {
        return string.Empty;
    }

    /// <summary>
    /// Every Instance stays null until this runs, and with the base factory it is still null
    /// afterwards.
    /// </summary>
    public static void init (Social fabric)
    {
        SocialAuthenticate.Instance = fabric.getAuthenticate ();
        SocialFriends.Instance = fabric.getFriends ();
        SocialRequests.Instance = fabric.getRequests ();
        SocialShare.Instance = fabric.getShare ();

        SocialFriend.socialIdPrefix = fabric.getSocialIdPrefix ();
    }
}
