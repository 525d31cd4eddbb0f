// The player's three names (nickname, farm name, pet name) set at once as a pending action.
using Sources.Backend.PendingActions;

public class ChangeNicknameAction : PendingAction
{
    public string nickname;
    public string farmName;
    public string petName;

    public ChangeNicknameAction() : base(PendingActionType.ChangeNickname) { }

    /// <summary>
    /// The nickname is stored under "nick", not under the field's name. readActionParams reads the
    /// same three keys, so renaming a key on only one side stops that value from coming back.
    /// </summary>
    protected override JSONObject getActionParams()
    {
        JSONObject obj = new JSONObject();
        obj.set("nick", nickname);
        obj.set("farmName", farmName);
        obj.set("petName", petName);
        return obj;
    }

    protected override void readActionParams(JSONObject obj)
    {
        nickname = obj.getString("nick");
        farmName = obj.getString("farmName");
        petName = obj.getString("petName");
    }

    /// <summary>
    /// All three names are replaced together, so a name still null on this action overwrites the
    /// player's current one with null.
    /// </summary>
    public override void updatePlayer(Player player)
    {
        player.nickname = nickname;
        player.farmName = farmName;
        player.petName = petName;
    }
}
