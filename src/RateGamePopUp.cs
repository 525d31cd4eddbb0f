/*
 * Opens the rate-the-game message with a Rate button and keeps two device-stored values: whether
 * the player rated, and the launch number at which the popup was last shown. create does not call
 * markShown, so the caller records the show. getLastShownLaunch returns the stored launch number.
 */
using UnityEngine;

public class RateGamePopUp
{
    private const string STORAGE_LIKE_SHOWN = "rate.shown";
    private const string STORAGE_LIKE_LIKED = "rate.liked";

    public static void create(GameScene parent, CallbackVoid on_close, CallbackVoid on_rate_click, PopUp.Callback<MessagePopUp> callback = null)
    {
        var param = new MessagePopUp.Params();
        param.title = Translation._("Rate the game");
        param.buttonTitle = Translation._("Rate");
        param.onClose = on_close;
        param.onButtonClick = on_rate_click;
        MessagePopUp.createPopUp(parent, "RateGamePopUp", param, callback);
    }

    public static void markRated()
    {
        KeyValue.writeInt(STORAGE_LIKE_LIKED, 1);
    }

    public static void markShown()
    {
        var launch = Api.Instance.currentPlayer.launch;
        // A launch of 0 is stored as 1, so after any markShown the stored value is never 0.
        if (launch == 0)
        {
            launch = 1;
        }
        KeyValue.writeInt(STORAGE_LIKE_SHOWN, launch);
    }

    public static bool isRated()
    {
        // markRated writes 1, so any value above zero counts as rated.
        return KeyValue.readInt(STORAGE_LIKE_LIKED) > 0;
    }

    public static int getLastShownLaunch()
    {
        return KeyValue.readInt(STORAGE_LIKE_SHOWN);
    }
}
