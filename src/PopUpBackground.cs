/*
 * Popup chrome: it holds the title label, open and close sounds, and the size-specific background
 * sprites that PopUpHolder chooses between. A close-button click is turned into signalOnClose.
 * show and hide only play sounds; the animation belongs to PopUpHolder.
 */
using UnityEngine;

public class PopUpBackground : MonoBehaviour 
{
	public SignalVoid signalOnClose = new SignalVoid();

	public UILabel popUpTitle;

	public AudioClip soundOnOpen;
	public AudioClip soundOnClose;

	public Sprite popupBackgroundBig;
	public Sprite popupBackgroundSmall;
	public Sprite popupBackgroundBigSquare;
	public Sprite popupBackgroundSmallRectangle;

	public GGButton closeButton;
	
	/// <summary>
	/// Write-only; ignored when no label is assigned.
	/// </summary>
	public string title
	{
		set
		{
			if (popUpTitle != null) 
			{
				popUpTitle.text = value;
			}
		}
	}

	public void onCloseClick()
	{
		signalOnClose.Invoke();
	}
	
	/// <summary>
	/// The listener is added in Start, so clicks before this object starts do not reach
	/// signalOnClose.
	/// </summary>
	void Start()
	{
		if (closeButton != null)
		{
			closeButton.signalOnClick.AddListener(onCloseClick);
		}
	}

	public void show()
	{
        if (soundOnOpen != null)
        {
            SoundManager.playEffect(soundOnOpen);
        }
	}

	public void hide()
	{
        if (soundOnClose != null)
        {
            SoundManager.playEffect(soundOnClose);
        }
	}

    public void hideCloseButton()
    {
        // Searches the hierarchy for the first UIButton instead of using the closeButton field,
        // and deactivates the object that button is on.
        UIButton closeButton = gameObject.GetComponentInChildren<UIButton>();

        if (closeButton != null)
        {
            closeButton.gameObject.SetActive(false);
        }
    }

}
