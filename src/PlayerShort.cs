/*
 * Holds the public profile of any player, such as ids, names, avatar, builder state and completed
 * tasks, and maps it to and from JSON with short keys such as "nick" and "vid". The name getter
 * hides the stored name for the local player who has no social account, while toJSON writes the
 * stored field, so the stored name is never overwritten by the translated label. dialogName and
 * friendName choose display names from nickname and the social account in different orders.
 */
using System.Collections.Generic;
using Sources.Builder;
using Sources.World.Tasks;
using UnityEngine;

public class PlayerShort : JSONSupport {
    public string playerId = null;

    public int avatar = 1;
    public string photo = null;
    public string nickname = string.Empty;
    public string farmName = string.Empty;
    public string petName = string.Empty;
    public string verifiedServiceId = null;

    public bool isMe = false;

    private string _name = string.Empty;
    public string name {
        get {
            // For the local player with no linked social account, the translated "Me" is returned
            // whatever _name holds.
            if (isMe && socialAccount == null) {
                return Translation._("Me");
            }
            return _name;
        }
        set => _name = value;
    }

    public SocialFriend socialAccount = null;

    public List<CompletedTask> completedTasks = new List<CompletedTask>();
    public PlayerBuilder builder = new PlayerBuilder();

    public PlayerShort() : base() {
    }


    /// <summary>
    /// Linear scan that returns the first task with a matching id, or null if none matches.
    /// </summary>
    public CompletedTask getCompletedTaskById(int id) {
        foreach (CompletedTask ct in completedTasks) {
            if (ct.taskId == id) {
                return ct;
            }
        }
        return null;
    }

    public override void fromJSON(JSONObject obj) {
        playerId = obj.getString("playerId");

        name = obj.getString("name");
        photo = obj.getString("photo");
        avatar = obj.getInt("avatar");
        nickname = obj.getString("nick");
        farmName = obj.getString("farmName");
        petName = obj.getString("petName");

        verifiedServiceId = obj.getString("vid");

        // builder and tasks keep their defaults when their keys are missing.
        if (obj.hasKey("builder")) {
            builder = JSONObject.read<PlayerBuilder>(obj.getObject("builder"));
        }

        if (obj.hasKey("tasks")) {
            completedTasks = CompletedTask.readArray(obj.getArray("tasks"));
        }
    }

    public override JSONObject toJSON() {
        JSONObject obj = new JSONObject();
        obj.set("playerId", playerId);

        // The raw field is written so that the "Me" label is not saved as the name.
        obj.set("name", _name);
        obj.set("avatar", avatar);
        obj.set("photo", photo);
        obj.set("nick", nickname);
        obj.set("farmName", farmName);
        obj.set("petName", petName);

        obj.set("vid", verifiedServiceId);

        obj.set("builder", builder.toJSON());
        obj.set("tasks", CompletedTask.toArray(completedTasks));

        return obj;
    }

    /// <summary>
    /// Nickname first, then the social first name, otherwise null.
    /// </summary>
    public string dialogName {
        get {
            if (nickname != null && nickname.Length > 0)
                return nickname;
            
            if(socialAccount != null)
                return socialAccount.firstNameFromName;
            
            return null;
        }
    }

    /// <summary>
    /// The social account name comes before the nickname here, with the translated "Friend" as the
    /// last fallback.
    /// </summary>
    public string friendName {
        get {
            if (socialAccount != null) {
                return socialAccount.name;
            }
            
            if(!string.IsNullOrEmpty(nickname)) {
                return nickname;
            }
            return Translation._("Friend");
        }
    }
}
