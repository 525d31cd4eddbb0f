/*
 * Asks about notifications with yes and no buttons; closing the popup counts as no and runs on_no.
 */
using UnityEngine;

public class NotificationPopUp 
{
	public static void create(GameScene parent, CallbackVoid on_yes, CallbackVoid on_no)
	{		
		MessagePopUp.Params param = new MessagePopUp.Params();
		param.title = Translation._("Notifications");			
		param.onClose = on_no;
		param.onYes = on_yes;
		param.onNo = on_no;	
		MessagePopUp.createPopUp(parent, "NotificationPopUp", param);
	}
}
