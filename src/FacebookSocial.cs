/*
 * Serves as the Facebook factory for Social. Each getter builds a fresh helper object, the
 * authenticator receives the params given to the constructor, and social ids use the fb prefix.
 */
using UnityEngine;

public class FacebookSocial : Social
{
    readonly FacebookParams _params;

    public FacebookSocial(FacebookParams fb_params)
    {
        _params = fb_params;
    }

    /// <summary>
    /// Building the authenticator also sets the static params that FacebookFriends reads.
    /// </summary>
    override public SocialAuthenticate getAuthenticate()
    {
        return new FacebookAuthenticate(_params);
    }

    override public SocialFriends getFriends()
    {
        return new FacebookFriends();
    }

    override public SocialRequests getRequests()
    {
        return new FacebookRequests();
    }

    override public SocialShare getShare()
    {
        return new FacebookShare();
    }

    override public string getSocialIdPrefix()
    {
        return "fb";
    }
}
