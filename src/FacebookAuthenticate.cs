/*
 * Wraps the Facebook Unity SDK behind the SocialAuthenticate callbacks. initSDK must finish before
 * the login and permission calls. logIn and askSharePermission each open an SDK login dialog and
 * then report from the current access token. isLoggedIn turns that token into a SocialAuthData.
 * The constructor stores its FacebookParams in a static field, so the last instance built sets the
 * values that FacebookFriends reads through facebookParams.
 */
using Facebook.Unity;
using System.Collections.Generic;

public class FacebookAuthenticate : SocialAuthenticate
{
    /// <summary>
    /// Static, so it is shared by every instance and read by FacebookFriends; it stays null until a
    /// constructor runs.
    /// </summary>
    private static FacebookParams _fb_params;

    public FacebookAuthenticate(FacebookParams fb_params)
    {
        _fb_params = fb_params;
    }

    public static FacebookParams facebookParams
    {
        get
        {
            return _fb_params;
        }
    }

    /// <summary>
    /// When the SDK is already initialized, FB.Init is skipped. On the FB.Init path,
    /// Statistics2_Facebook.onSdkReady is called even if initialization failed, before false is
    /// reported.
    /// </summary>
    override public void initSDK(CallbackSuccess callback)
    {
        FacebookWebGlBridge.init();

        if (FB.IsInitialized)
        {
            Statistics2_Facebook.onSdkReady();
            FB.ActivateApp();

            callback(true);
        }
        else
        {
            FB.Init(delegate ()
            {
                Statistics2_Facebook.onSdkReady();

                if (FB.IsInitialized)
                {
                    FB.ActivateApp();
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            });
        }
    }

    override public void isLoggedIn(CallbackSocialAuthData callback)
    {
        if (FB.IsLoggedIn)
        {
            var current_access_token = AccessToken.CurrentAccessToken;

            SocialAuthData data = new SocialAuthData();
            data.providerId = SocialAuthData.ID_FACEBOOK;
            data.token = current_access_token.TokenString;
            data.userId = current_access_token.UserId;

            callback(data);
        }
        else callback(null);
    }

    override public void logIn(CallbackSocialAuthData callback)
    {
        // The login result itself is ignored: success is decided by re-reading FB.IsLoggedIn in
        // isLoggedIn, so the callback gets null when the user cancelled or the login failed.
        FB.LogInWithReadPermissions(_fb_params.permissions, delegate (ILoginResult result)
        {
            isLoggedIn(callback);
        });
    }

    override public void logOut(CallbackSuccess callback)
    {
        FB.LogOut();

        callback(true);
    }

    bool hasPublishPermissions
    {
        get
        {
            // Copies the token's permissions into a list so that Contains can look for
            // publish_actions.
            var list = new List<string>(AccessToken.CurrentAccessToken.Permissions);
            return list.Contains("publish_actions");
        }
    }

    override public void checkSharePermissions(CallbackSuccess callback)
    {
        callback(hasPublishPermissions);
    }

    override public void askSharePermission(CallbackSuccess callback)
    {
        var permissions = new List<string>();
        permissions.Add("publish_actions");

        FB.LogInWithPublishPermissions(permissions, delegate (ILoginResult result)
        {
            callback(hasPublishPermissions);
        });
    }
}
