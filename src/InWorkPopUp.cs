/// <summary>
/// Opens a MessagePopUp from the "InWorkPopUp" prefab titled "In process", calling on_close both on
/// close and on its button.
/// </summary>
public class InWorkPopUp
{
	public static void create(GameScene parent, CallbackVoid on_close, PopUp.Callback<MessagePopUp> callback = null)
	{
		MessagePopUp.Params parameters = new MessagePopUp.Params
		{
			title = Translation._("In process"),
			onClose = on_close,
			onButtonClick = on_close
		};
		MessagePopUp.createPopUp(parent, "InWorkPopUp", parameters, callback);
	}
}
