/*
 * Makes the background sprite tall enough to cover the safe-area screen width, assuming the sprite
 * keeps its aspect ratio; refresh runs once from Start and changes only the widget height.
 */
using UnityEngine;

public class CenterFillBackground : MonoBehaviour 
{
	public UI2DSprite 	background;
	public UIRoot 		root;

	private void refresh ()
	{
		// Any missing reference or sprite logs an error and leaves the height untouched.
		if ( background == null || root == null || background.sprite2D == null )
		{
			Debug.LogError("An attribute was not set");
			return;
		}

		float height 		= root.activeHeight;
		float realWidth 	= SafeAreaScreen.width;
		float realHeight 	= SafeAreaScreen.height;
		// Screen width in UI units. For example, activeHeight 1280 on a 1080x1920 safe area gives
		// 720.
		float virtualWidth 	= realWidth * height / realHeight;

		if ( background.width < virtualWidth )
		{
			Sprite sp = background.sprite2D;

			float ratio = sp.rect.width / sp.rect.height;

			height = virtualWidth / ratio;
			
			if ( height < root.activeHeight )
			{
				height = root.activeHeight;
			}
		}

		
		// The extra 2 units pad the edges against rounding gaps.
		background.height = Mathf.RoundToInt (height) + 2;
    }

	void Start () 
	{
		refresh();

	}
}
