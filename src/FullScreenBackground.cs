/*
 * Scales a UI2DSprite's pixelSize so a sprite covers the safe-area screen in both directions;
 * Start reapplies the sprite already assigned.
 */
using UnityEngine;

public class FullScreenBackground : MonoBehaviour 
{
	public UI2DSprite background;

	public void setBackground(Sprite sprite)
	{
		if (background != null && sprite != null)
		{
			float heigthInPeexels		= background.height;
			
			float realWidth 	= SafeAreaScreen.width;
			float realHeight 	= SafeAreaScreen.height;

			// The widget height times the screen aspect ratio, which is the screen width in widget
			// units.
			float heightInRealityPixel 	= background.height / realHeight * realWidth;

			float spriteHeigth				= sprite.rect.height;
			
			float penexelPerRealityPixelY	= heigthInPeexels / spriteHeigth;
			float penexelPerRealityPixelX	= heightInRealityPixel / sprite.rect.width;

			// Taking the larger scale makes both axes cover the screen and crops the other.
			// Example: height 1280 on 1080x1920 gives 720; a 512x1024 sprite gives Y 1.25 and X
			// 1.406, so the result is 1.406.
			float pixelSize = Mathf.Max(penexelPerRealityPixelY,penexelPerRealityPixelX);
			
			background.pixelSize = pixelSize;
			background.sprite2D = sprite;
		}
	}

	/// <summary>
	/// Sends the current sprite back through setBackground so the scale matches this screen.
	/// </summary>
	private void refresh ()
	{
		if (background != null)
		{
			setBackground(background.sprite2D);
		}
    }
	
	void Start () 
	{
		refresh();
	}
}
