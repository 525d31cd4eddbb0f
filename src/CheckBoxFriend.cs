/*
 * Builds one friend item: it loads the photo, sets the name and initial check state, and routes
 * both button clicks and toggle changes to signalOnCheckBoxClick with the friend.
 */
using UnityEngine;
public class CheckBoxFriend : MonoBehaviour
{
    public class Params
    {
        public SocialFriend friend;
        public bool is_selected;
    }

    public CandyLabel playerNameLabel;
    public ChildPrefab prefabPhoto;
    public GGButton button;
    public UIToggle checkBox;

    [System.NonSerialized]
    readonly public SignalSocialFriend signalOnCheckBoxClick = new SignalSocialFriend();

    public UIDragScrollView dragScroll;

    private SocialFriend _friend;
    public
    void
    createCheckBoxFriend(Params check_box_info){
        _friend = check_box_info.friend;

        // load photo
        {

            WebSprite imgWidget = prefabPhoto.create<WebSprite>();
            imgWidget.spriteUrl = check_box_info.friend.photo;
        }

        playerNameLabel.text = check_box_info.friend.firstName;
        // Start is called by hand so the toggle is set up before Set applies the initial state;
        // the false argument keeps onChange from firing for it.
        checkBox.Start();
        checkBox.Set(check_box_info.is_selected, false);

        // дублирование кнопок
        // https://stackoverflow.com/questions/32659946/access-children-of-children-events-in-unity-ui-panel

        button.signalOnClick.AddListener(onCheckBoxClick);
        // sub notifications
        EventDelegate.Add(checkBox.onChange, new EventDelegate.Callback(button.onClick));
    }

    public
    bool
    isSelected(){
        // Reads the toggle's own value, not any external selection list.
        return checkBox.value;
    }

    public
    void
    select(){
        checkBox.value = true;
    }

    public
    void
    deselect(){
        checkBox.value = false;
    }

    private void onCheckBoxClick()
    {
        // Nothing is raised until createCheckBoxFriend has stored a friend.
        if (_friend != null)
        {
            signalOnCheckBoxClick.Invoke(_friend);
        }
    }
}
