/*
 * Toggle for music or sound, chosen by mode. Each click flips the matching SoundManager flag and
 * swaps the icon between the on and off sprites.
 */
using UnityEngine;

public class SettingsButton : MonoBehaviour 
{
    public enum Mode
    {
        Music, Sound
    }

    public Mode mode;
    public GGButton button;
    public Sprite spriteOn;
    public Sprite spriteOff;
    public UI2DSprite icon;

    void Start () 
    {
        refreshIcon();
        button.signalOnClick.AddListener(toggle);
    }

    void toggle ()
    {
        settingValue = !settingValue;
        refreshIcon();
    }

    void refreshIcon ()
    {
        if (settingValue)
        {
            icon.sprite2D = spriteOn;
        } else
        {
            icon.sprite2D = spriteOff;
        }
    }

    /// <summary>
    /// No local copy is kept; the value lives in SoundManager and is read again on each refresh.
    /// </summary>
    bool settingValue
    {
        get
        {
            if (mode == Mode.Music)
                return SoundManager.isMusicOn;
            else
                return SoundManager.isSoundOn;
        }

        set
        {
            if (mode == Mode.Music)
                SoundManager.isMusicOn = value;
            else
                SoundManager.isSoundOn = value;
        }
    }
}
