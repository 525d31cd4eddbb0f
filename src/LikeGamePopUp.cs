/*
 * Opens the rate-the-game message and stores two device flags, shown and liked. Each is written as
 * 1 and read as true when above zero. Closing and the no button both run on_close, and the main
 * button runs on_like_click. All members are static.
 */
using UnityEngine;

public class LikeGamePopUp : MonoBehaviour
{
    private const string STORAGE_LIKE_SHOWN = "like.shown";
    private const string STORAGE_LIKE_LIKED = "like.liked";

    public static void create(GameScene parent, CallbackVoid on_close, CallbackVoid on_like_click, PopUp.Callback<MessagePopUp> callback = null)
    {
        var param = new MessagePopUp.Params();
        param.title = Translation._("Rate the game");
        param.onClose = on_close;
        param.onButtonClick = on_like_click;
        param.onNo = on_close;
        MessagePopUp.createPopUp(parent, "LikeGamePopUp", param, callback);
    }

    public static void markLiked()
    {
        KeyValue.writeInt(STORAGE_LIKE_LIKED, 1);
    }

    public static void markShown()
    {
        KeyValue.writeInt(STORAGE_LIKE_SHOWN, 1);
    }

    public static bool isLiked()
    {
        return KeyValue.readInt(STORAGE_LIKE_LIKED) > 0;
    }

    public static bool isShown()
    {
        return KeyValue.readInt(STORAGE_LIKE_SHOWN) > 0;
    }
}
