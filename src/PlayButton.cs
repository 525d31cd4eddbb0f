/*
 * Level-start button: on Start it reads the last level id, shows that id on its label, and sets
 * the tutorial arrow from TutorialManager. A click broadcasts the id through signalOnLevelClick,
 * runs the optional one-shot hookOnClick and hides the arrow. Arrow and event icon are optional
 * and ignored when unassigned.
 */
using System;
using UnityEngine;

public class PlayButton : MonoBehaviour 
{
	public UILabel  labelLevelNumber;
	public GGButton button;
    public TutorialArrow arrow;
    public UI2DSprite growUpEventIcon;

	[NonSerialized]
	public readonly SignalInt signalOnLevelClick = new SignalInt();
	
	/// <summary>
	/// One-shot callback, cleared after its first run so later clicks skip it.
	/// </summary>
	public CallbackVoid hookOnClick = null;

	/// <summary>
	/// Level id captured in Start and sent with every click.
	/// </summary>
	private int id;
	
	void onClick () 
	{
		// Listeners on the signal run before the hook and before the arrow hides.
		signalOnLevelClick.Invoke(id);

        if (hookOnClick != null)
        {
            hookOnClick();
            hookOnClick = null;
        }

        hideArrow();
    }

    public void hideArrow()
    {
        if(arrow != null)
        {
            arrow.gameObject.SetActive(false);
        }
    }

    public void showArrow()
    {
        if (arrow != null)
        {
            arrow.gameObject.SetActive(true);
        }
    }

    public void hideGrowUpEventIcon()
    {
        if (growUpEventIcon != null)
        {
            growUpEventIcon.gameObject.SetActive(false);
        }
    }

    public void showGrowUpEventIcon()
    {
        if (growUpEventIcon != null)
        {
            growUpEventIcon.gameObject.SetActive(true);
        }
    }

    void Start ()
    {
        // Runs before the click listener is added, so a click always carries the loaded id.
        id = LevelManager.Instance.getLastLevelId();

        button.signalOnClick.AddListener(onClick);

        labelLevelNumber.text = id.ToString();

        if (arrow != null)
        {
            if (TutorialManager.isTimeToShowPlayArrow())
            {
                arrow.gameObject.SetActive(true);
            }
            else
            {
                arrow.gameObject.SetActive(false);
            }
        }

        // The event icon starts hidden; only showGrowUpEventIcon reveals it.
        hideGrowUpEventIcon();
    }
}
