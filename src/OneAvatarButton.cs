/*
 * A clickable avatar tile that stores an integer id and shows or hides a check mark. When its
 * avatar button is clicked it raises signalOnButtonClick with that id first, and then
 * signalOnAvatarClick with no argument.
 */
using UnityEngine;

public class OneAvatarButton : MonoBehaviour {
	public UI2DSprite checkMark;
    public GGButton avatar;
	public SignalVoid signalOnAvatarClick = new SignalVoid();
    public SignalInt signalOnButtonClick  = new SignalInt();

    private int _avatarId;

    public int avatarId {
        get {
            return _avatarId;
        }
        set {
            _avatarId = value;
        }
    }

	void Start () {
        avatar.signalOnClick.AddListener(onAvatarClick);
	}

    public void hideChechMark() {
		checkMark.gameObject.SetActive(false);	
	}

	public void showChechMark() {
		checkMark.gameObject.SetActive(true);	
	}



	void onAvatarClick() {
		signalOnButtonClick.Invoke(_avatarId);
		signalOnAvatarClick.Invoke();
	}
}
