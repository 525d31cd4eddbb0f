/*
 * Posts a share to the user's feed with a Graph API POST on /me/feed and reports success when the
 * result has no error. The link, picture, name, caption and description come from the Share. When
 * the static BackendShareUrl is set, the link instead points to that URL, with the picture, title
 * and description packed into it.
 */
using System.Text;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using UnityEngine;

public class FacebookShare : SocialShare
{
    public static string BackendShareUrl = null;

    [Serializable]
    public class SharePart
    {
        public string picture;
        public string name;
        public string description;
    };

    /// <summary>
    /// Serializes picture, name and description to JSON with JsonUtility, base64-encodes the UTF-8
    /// bytes, and URL-escapes the result before appending it to BackendShareUrl. The escaping is
    /// needed because base64 output can contain +, / and =.
    /// </summary>
    private Dictionary<string, string> getBackendShareInfo(Share share_info)
    {
        SharePart part = new SharePart()
        {
            picture = share_info.image,
            name = share_info.title,
            description = share_info.description
        };

        string props = JsonUtility.ToJson(part);

        byte[] bytes = Encoding.UTF8.GetBytes(props);
        string props_base64 = Convert.ToBase64String(bytes);

        var queryParams = new Dictionary<string, string>
        {
            { "link", BackendShareUrl + WWW.EscapeURL(props_base64) },
            { "picture", share_info.image },
            { "name", share_info.title },
            { "caption", share_info.caption },
            { "description", share_info.description }
        };

        return (queryParams);
    }

    private Dictionary<string, string> getShareInfo(Share share_info)
    {
        // While BackendShareUrl keeps its default of null, the share's own url is used as the
        // link.
        if (BackendShareUrl != null)
            return (getBackendShareInfo(share_info));

        var queryParams = new Dictionary<string, string>
        {
            { "link", share_info.url },
            { "picture", share_info.image },
            { "name", share_info.title },
            { "caption", share_info.caption },
            { "description", share_info.description }
        };

        return (queryParams);
    }

    override public void share(Share share_info, CallbackSuccess callback)
    {
        FB.API("/me/feed", HttpMethod.POST, delegate (IGraphResult result)
        {
            if (result.Error == null || result.Error.Length == 0)
                callback(true);
            else
                callback(false);
        }, getShareInfo(share_info));
    }
}
