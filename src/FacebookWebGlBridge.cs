/*
 * Provides two static hooks, init and openUrl, whose bodies are empty, so calling them does
 * nothing.
 */
using UnityEngine;

public static class FacebookWebGlBridge
{
    public static void init()
    {
    }

    public static void openUrl(string url)
    {
    }
}
