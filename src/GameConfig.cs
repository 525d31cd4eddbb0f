using System;

// The game's build settings. No key of any real service is kept here: the server addresses come
// from the settings GAME_API_URL and GAME_NOTIFICATION_API_URL (default: the game-server stand-in
// on this machine, see the README).
public static class GameConfig
{
    public const string GameId = "farm";
    public const string FacebookAppPrefix = "farm";
    public const string DevToDev_AppId = "";
    public const string DevToDev_Key = "";
    public const string IronSourceId = "";

    public static readonly string ApiUrl = setting("GAME_API_URL", "http://localhost:8765");
    public static readonly string NotificationApiUrl = setting("GAME_NOTIFICATION_API_URL", ApiUrl);

    public static readonly Statistics2.VersionData versionData = new Statistics2.VersionData
    {
        analyticsInstallVersion = 1,
        analyticsActiveVersion = 1,
        buildVersion = UnityEngine.Application.version
    };

    public static readonly ApplicationPackage PackageId = new ApplicationPackage
    {
        androidPackage = UnityEngine.Application.identifier
    };

    private static string setting(string name, string defaultValue)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }
}
