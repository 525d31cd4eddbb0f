/*
 * Button component whose onClick raises signalOnClick and then plays onClickSound when one is set.
 * The NGUI UIButton on the same object is found lazily and backs isEnabled and the sprite setting.
 */
using UnityEngine;

public class GGButton : MonoBehaviour {
    [Header("Params")]
    public AudioClip onClickSound;

    public void onClick() {
        signalOnClick.Invoke();

        if (onClickSound != null) {
            SoundManager.playEffect(onClickSound);
        }
    }

    private UIButton _button;

    public byte disabledOpacity = 255;

    private UIButton button {
        get {
            if (_button == null) {
                _button = GetComponent<UIButton>();
            }
            return _button;
        }
    }

    public SignalVoid signalOnClick = new SignalVoid();

    public bool isEnabled {
        get {
            return button.isEnabled;
        }
        set {
			button.isEnabled = value;
        }
    }

    /// <summary>
    /// The same sprite goes to every UIButton state, so hovering, pressing or disabling never swaps
    /// the image.
    /// </summary>
    public void setBackgroundSprite(Sprite sp) {

        UI2DSprite mySprite = gameObject.GetComponent<UI2DSprite>();
        if (mySprite != null) {
            mySprite.sprite2D = sp;
        }

        UIButton buttonComponent = button;
        buttonComponent.disabledSprite2D = sp;
        buttonComponent.hoverSprite2D = sp;
        buttonComponent.normalSprite2D = sp;
        buttonComponent.pressedSprite2D = sp;
    }
}
