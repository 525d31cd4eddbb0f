/*
 * Opens the invite-friends message and keeps two device-stored values: the launch number at which
 * the invite was last shown and whether the player has invited. create records the show before
 * opening the popup. markInvited is left to the caller, and getLastShownLaunch returns the stored
 * launch number.
 */
using UnityEngine;

public class InviteFriendsPopUp
{
    private const string STORAGE_LAST_SHOWN = "invite.shown";
    private const string STORAGE_IS_INVITED = "invite.invited";

    public static void create(GameScene parent, int invite_friend_coins_price, CallbackVoid callback, CallbackVoid on_close)
    {
        markShown();
        var param = new MessagePopUp.Params();
        param.title = Translation._("Invite friends");
        param.onClose = on_close;
        param.onButtonClick = callback;
        param.message = Translation._("Invite friends to play together.");
        MessagePopUp.createPopUp(parent, "InviteForCoinsPopUp", param, (scene) =>
        {

        });
    }

    public static void markInvited()
    {
        KeyValue.writeBool(STORAGE_IS_INVITED, true);
    }

    public static bool isInvited()
    {
        return KeyValue.readBool(STORAGE_IS_INVITED);
    }

    private static void markShown()
    {
        var launch = Api.Instance.currentPlayer.launch;
        // A launch of 0 is stored as 1, so after any show the stored value is never 0.
        if (launch == 0)
        {
            launch = 1;
        }
        KeyValue.writeInt(STORAGE_LAST_SHOWN, launch);
    }

    public static int getLastShownLaunch()
    {
        return KeyValue.readInt(STORAGE_LAST_SHOWN);
    }
}
