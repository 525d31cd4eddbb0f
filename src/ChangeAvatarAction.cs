/*
 * Carries an avatar number as a pending action: it is written to and read from a JSON params
 * object under the key "avatar", and is applied to a player through
 * AvatarPendingActionUtils.setAvatar, which turns negative values into 1.
 */
using Sources.Backend.PendingActions;
using Sources.Economics.Avatars.PendingActions;

public class ChangeAvatarAction : PendingAction
{
    public int avatar = 1;

    public ChangeAvatarAction() : base(PendingActionType.ChangeAvatar) { }

    protected override JSONObject getActionParams()
	{
        JSONObject obj = new JSONObject();
        obj.set("avatar", avatar);

		return obj;
	}

	protected override void readActionParams(JSONObject obj)
	{
        avatar = obj.getInt("avatar");
    }

	public override void updatePlayer(Player player)
	{
        AvatarPendingActionUtils.setAvatar(player, avatar);
	}

	public override bool shouldBeRepeated()
    {
        return true;
    }
}
