/*
 * Holds the Facebook settings with their defaults: read permissions public_profile and
 * user_friends, 64-pixel photos, and limits of 50 game friends and 500 invitable friends. Sizes
 * and limits are strings because they go straight into Graph query parameters.
 */
using System.Collections.Generic;

public class FacebookParams
{
    public string appPrefix;

    public List<string> permissions;
    public string friendPhotoSize;
    public string invitablePhotoSize;

    public string friendsMax;
    public string invitableFriendsMax;

    public FacebookParams()
    {
        appPrefix = string.Empty;

        permissions = new List<string>
        {
            "public_profile",
            "user_friends"
        };

        friendPhotoSize = "64";
        invitablePhotoSize = "64";

        friendsMax = "50";
        invitableFriendsMax = "500";
    }
}
