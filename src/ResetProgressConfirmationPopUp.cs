/*
 * Asks to confirm resetting progress. Yes runs on_yes, while no and closing the popup both run
 * on_no.
 */
using UnityEngine;

public class ResetProgressConfirmationPopUp
{
	public static void create(GameScene parent, CallbackVoid on_yes, CallbackVoid on_no)
	{		
		MessagePopUp.Params param = new MessagePopUp.Params();
		param.title = Translation._("Reset Progress");			
		param.onClose = on_no;
		param.onYes = on_yes;
		param.onNo = on_no;	
		MessagePopUp.createPopUp(parent, "ResetProgressConfirmationPopUp", param);
	}
}
