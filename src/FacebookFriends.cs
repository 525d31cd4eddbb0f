/*
 * Loads the player's friend lists from the Graph API and caches them. initFriends fills the game
 * friends from /me/friends, and initInvitableFriends fills the invitable list from
 * /me/invitable_friends. Both go through loadFriendsFromEndpoint, which asks for the name, first
 * name and a square picture, then parses the JSON data array into SocialFriend objects. Photo size
 * and page limit come from the static FacebookAuthenticate.facebookParams, so a
 * FacebookAuthenticate must have been constructed first.
 */
using System.Collections.Generic;
using Facebook.Unity;

public class FacebookFriends : SocialFriends
{
    private delegate void FriendsCallback(bool success, List<SocialFriend> friends);

    List<SocialFriend> _game_friends = new List<SocialFriend>();
    List<SocialFriend> _invitable_friends = new List<SocialFriend>();

    /// <summary>
    /// For a photo_size of "64", the fields value contains picture.width(64).height(64). Success is
    /// true only when the result has no error and the response has a data array. The callback
    /// always receives a list, which is empty on failure.
    /// </summary>
    private void loadFriendsFromEndpoint(string photo_size, string limit, string endpoint, FriendsCallback callback)
    {
        Dictionary<string, string> queryParams = new Dictionary<string, string>
        {
            { "fields", "name,first_name,picture.width(" + photo_size + ").height(" + photo_size + ")" },
            { "limit", limit }
        };

        FB.API(endpoint, HttpMethod.GET, delegate (IGraphResult result)
        {
            bool success = false;
            List<SocialFriend> request_friends = new List<SocialFriend>();

            if (result.Error == null || result.Error.Length == 0)
            {
                JSONObject response = new JSONObject(result.ResultDictionary);
                JSONArray data = response.getArray("data");

                if (data != null)
                {
                    int n = data.Count;

                    success = true;

                    for (int i = 0; i < n; i++)
                    {
                        JSONObject data_info = data.getObject(i);
                        SocialFriend friend = new SocialFriend();

                        friend.name = data_info.getString("name");
                        friend.firstName = data_info.getString("first_name");
                        friend.id = data_info.getString("id");
                        // Reads the photo URL from the nested picture.data.url object that the
                        // fields query asks for.
                        friend.photo = data_info.getObject("picture").getObject("data").getString("url");

                        request_friends.Add(friend);
                    }
                }
            }

            callback(success, request_friends);
        }, queryParams);
    }

    override public void initFriends(CallbackSuccess callback)
    {
        loadFriendsFromEndpoint(FacebookAuthenticate.facebookParams.friendPhotoSize, FacebookAuthenticate.facebookParams.friendsMax, "/me/friends", delegate (bool success, List<SocialFriend> friends)
        {
            // Replaces the cached list even when the request failed, which leaves it empty in that
            // case.
            _game_friends = friends;

            callback(success);
        });
    }

    override public void initInvitableFriends(CallbackSuccess callback)
    {
        loadFriendsFromEndpoint(FacebookAuthenticate.facebookParams.invitablePhotoSize, FacebookAuthenticate.facebookParams.invitableFriendsMax, "/me/invitable_friends", delegate (bool success, List<SocialFriend> friends)
        {
            _invitable_friends = friends;

            callback(success);
        });
    }

    override public List<SocialFriend> gameFriends
    {
        get
        {
            return (_game_friends);
        }
    }

    override public List<SocialFriend> invitableFriends
    {
        get
        {
            return (_invitable_friends);
        }
    }
}
