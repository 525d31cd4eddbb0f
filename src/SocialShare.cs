/*
 * Share stub whose share call always reports false through its callback. Share carries the post's
 * text, image, link and a reference id that defaults to empty.
 */
using UnityEngine;

public class SocialShare
{
    public SocialShare ()
    {
    }

    public virtual void share (Share share_info, CallbackSuccess callback)
    {
        callback (false);
    }

    public class Share
    {
        public string title;
        public string description;
        public string caption;
        public string image;
        public string url;
        public string refId = string.Empty;
    }

    public static SocialShare Instance = null;
}
