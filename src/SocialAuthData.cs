/// <summary>
/// Carries a login's provider, token and user details and serializes them to JSON. The id, user and
/// token keys appear only when set. The data object holding country and lang is always present,
/// though it may be empty.
/// </summary>
public class SocialAuthData : JSONSupport
{
    public const string ID_FACEBOOK = "facebook";
    public const string ID_DEVICE = "device";

    public string providerId;
    public string token;

    public string userId;
    public string userCountry;
    public string userLanguage;

    public override JSONObject toJSON()
    {
        JSONObject json = new JSONObject();

        if (providerId != null)
        {
            json.set("id", providerId);
        }

        if (userId != null)
        {
            json.set("user", userId);
        }

        if (token != null)
        {
            json.set("token", token);
        }

        JSONObject data = new JSONObject();
        if (userCountry != null)
            data.set("country", userCountry);
        if (userLanguage != null)
            data.set("lang", userLanguage);

        json.set("data", data);

        return json;
    }
}
