/*
 * Shows the no-connection error on the "NoInternetPopUp" prefab in two forms. createWithRetry
 * labels the button Retry and runs on_retry from it, while closing runs on_close. createWithCancel
 * labels it OK and sends both the button and closing to on_close.
 */
using UnityEngine;

public class NoInternetPopUp
{
    public static void createWithRetry(GameScene parent, CallbackVoid on_retry, CallbackVoid on_close, PopUp.Callback<MessagePopUp> callback = null)
    {
        var param = new MessagePopUp.Params();
        param.title = Translation._("Error");
        param.buttonTitle = Translation._("Retry");
        param.onClose = on_close;
        param.onButtonClick = on_retry;
        MessagePopUp.createPopUp(parent, "NoInternetPopUp", param, callback);
    }

    public static void createWithCancel(GameScene parent, CallbackVoid on_close, PopUp.Callback<MessagePopUp> callback = null)
    {
        var param = new MessagePopUp.Params();
        param.title = Translation._("Error");
        param.buttonTitle = Translation._("OK");
        param.onClose = on_close;
        param.onButtonClick = on_close;
        MessagePopUp.createPopUp(parent, "NoInternetPopUp", param, callback);
    }
}
