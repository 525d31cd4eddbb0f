/*
 * Shows the bonus-lives message through MessagePopUp; closing and the button both run on_close.
 * The wording depends on hours. For 3, the secondary line reads "3 hours" and {count} is filled
 * with 3. For 1 or less, the singular texts are used and the fixed message says 1 hour.
 */
using UnityEngine;
using System.Collections.Generic;

public class FreeUlivesPopUp {
	public static void create(GameScene parent, int hours, CallbackVoid on_close, PopUp.Callback<MessagePopUp> callback = null)
	{
		var param = new MessagePopUp.Params();
		param.title = Translation._("Bonus");
		param.onClose = on_close;
		param.onButtonClick = on_close;
		param.message = string.Empty;
		param.secondaryMessage = string.Empty;

		if(hours > 1)
		{
			param.secondaryMessage = hours.ToString() + " " + Translation._("hours");
			param.message = Translation._("Congratulations! You get free unlimited lives for {count} hours", new Dictionary<string, string>(){
				{"count", hours.ToString()}
			});
		}
		else
		{
			param.secondaryMessage = hours.ToString() + " " + Translation._("hour");
			param.message = Translation._("Congratulations! You get free unlimited lives for 1 hour");
		}

		MessagePopUp.createPopUp(parent, "FreeUlivesPopUp", param, callback);
	}
}
