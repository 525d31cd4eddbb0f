/*
 * Shows a message titled "Purchase success!" on its own prefab; both the button and closing run
 * on_close.
 */
using UnityEngine;

public class TransactionProcessingPopUp
{
	public static void create(GameScene parent, CallbackVoid on_close, PopUp.Callback<MessagePopUp> callback = null)
	{
		var param = new MessagePopUp.Params();
		param.title = Translation._("Purchase success!");
		param.onClose = on_close;
		param.onButtonClick = on_close;
		MessagePopUp.createPopUp(parent, "TransactionProcessingPopUp", param, callback);
	}
}
