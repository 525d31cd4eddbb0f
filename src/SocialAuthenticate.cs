/*
 * Authentication stub whose every method reports failure at once: success callbacks get false and
 * auth-data callbacks get null, called synchronously on the caller's thread.
 */
using UnityEngine;

public class SocialAuthenticate
{
    public SocialAuthenticate ()
    {
    }

    public virtual void initSDK (CallbackSuccess callback)
    {
        callback (false);
    }

    public virtual void isLoggedIn (CallbackSocialAuthData callback)
    {
        callback (null);
    }

    public virtual void logIn (CallbackSocialAuthData callback)
    {
        callback (null);
    }

    public virtual void logOut (CallbackSuccess callback)
    {
        callback (false);
    }

    public virtual void checkSharePermissions (CallbackSuccess callback)
    {
        callback (false);
    }

    public virtual void askSharePermission (CallbackSuccess callback)
    {
        callback (false);
    }

    /// <summary>
    /// Set by Social.init from the active factory, and null until then.
    /// </summary>
    public static SocialAuthenticate Instance = null;
}
