/*
 * Shows a checkbox's state by toggling a check mark object and, optionally, fading a tweenable to
 * uncheckedOpacity. Clicks of its GGButton are reported through signalOnClick as the checkbox's
 * index within a group.
 */
using UnityEngine;
using UnityEngine.Events;

public class ButtonCheckbox : MonoBehaviour {
	public Transform checkboxObject;
	public GGButton button;
    public float uncheckedOpacity = 0.8f;
    public UTweenable modifyOpacityOnChecked;

    public SignalInt signalOnClick = new SignalInt();

	private int _idInGroup;
    private UIWidget _widget;

    public UIWidget widget {
        get {
            if (_widget == null) {
                _widget = GetComponent<UIWidget>();
            }
            return _widget;
        }
    }

	public int idInGroup {
		get {
			return _idInGroup;
		}
		set {
			_idInGroup = value;
		}
	}

	private bool _is_checked;
    /// <summary>
    /// Set by the isChecked setter, so Awake keeps a state assigned before it and defaults to
    /// unchecked otherwise.
    /// </summary>
    private bool value_given;

    public bool isChecked {
        get {
            return _is_checked;
        }
        set {
            value_given = true;

            _is_checked = value;
			checkboxObject.gameObject.SetActive(_is_checked);
            if (modifyOpacityOnChecked != null) {
               modifyOpacityOnChecked.setAlphaWidget(_is_checked ? 1 : uncheckedOpacity);
            }
        }
    }

	void Awake() {
		button.signalOnClick.AddListener(onClick);
        if (!value_given) {
            isChecked = false;
        }
    }

    void Start() {
        // _widget is only filled once the widget property has been read, so anchors are reset only
        // in that case.
        if (_widget != null) {
            _widget.ResetAnchors();
        }
    }

    void onClick() {
		signalOnClick.Invoke(_idInGroup);
	}
}
