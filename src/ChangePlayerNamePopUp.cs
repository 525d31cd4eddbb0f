/*
 * Popup that edits one of three names (nickname, farm name or dog name), chosen by Mode.
 * createPopUp opens the prefab and calls init, which stores the mode, wires the OK button and
 * prefills the input from the current player or a translated default. Start then sets the titles
 * and logs an open flow point. On OK, onButtonClick queues a ChangeNicknameAction carrying all
 * three names with ApiPendingActions and starts closing the popup.
 */
using UnityEngine;
using Sources.Backend.PendingActions;

public class ChangePlayerNamePopUp : PopUp
{
    public enum Mode
    {
        ChangeNickname,
        ChangeFarmName,
        ChangePetName,
    }

    [Header("ChangePlayerNamePopUp config")]
    public CandyButton okButton;
    public UILabel searchPlaceholder;
    public UIInput searchInput;
    public CandyLabel helpTitle;
    /// <summary>
    /// Defaults to ChangeNickname until init runs. Every text choice and the action built on OK
    /// branch on it.
    /// </summary>
    private Mode activeMode;

    // Use this for initialization
    void Start()
    {
        // Reads activeMode, so init must have run before Start. Any mode other than the first two
        // falls into the dog branch.
        if(activeMode == Mode.ChangeNickname)
        {
            title = Translation._("Change Name");
            helpTitle.text = Translation._("Enter your name:");
        }
        else if(activeMode == Mode.ChangeFarmName)
        {
            title = Translation._("Change Farm Name");
            helpTitle.text = Translation._("Enter your farm title");
        }
        else
        {
            title = Translation._("Change Dog Name");
            helpTitle.text = Translation._("Enter dog name");
        }
        // The mode name becomes part of the flow name: ChangeFarmName logs
        // "Nickname-ChangeFarmName" with "Open" here and "Close" on closing.
        Statistics2.logFlowPoint("Nickname-" + activeMode, "Open");

        signalOnClose.AddListener(() =>
        {
            Statistics2.logFlowPoint("Nickname-" + activeMode, "Close");
        });
    }

    private void onButtonClick()
    {
        // The action always carries all three names. The edited one comes from the input, and the
        // other two are copied from the current player so they are sent unchanged.
        ChangeNicknameAction newAction = new ChangeNicknameAction();
        if(activeMode == Mode.ChangeNickname)
        {
            newAction.nickname = searchInput.value;
            newAction.farmName = Api.Instance.currentPlayer.farmName;
            newAction.petName = Api.Instance.currentPlayer.petName;
        }
        else if(activeMode == Mode.ChangeFarmName)
        {
            newAction.farmName = searchInput.value;
            newAction.nickname = Api.Instance.currentPlayer.nickname;
            newAction.petName = Api.Instance.currentPlayer.petName;
        }
        else
        {
            newAction.petName = searchInput.value;
            newAction.nickname = Api.Instance.currentPlayer.nickname;
            newAction.farmName = Api.Instance.currentPlayer.farmName;
        }

        // The action is queued rather than sent here, and the popup starts closing without waiting
        // for any result.
        ApiPendingActions.Instance.addAction(newAction);

        hideInitiated();
    }

    private void init(Mode mode)
    {
        activeMode = mode;
        okButton.signalOnClick.AddListener(onButtonClick);
        if (activeMode == Mode.ChangeNickname)
        {
            searchPlaceholder.text = Translation._("Your Name");
            // The nickname field is prefilled from dialogName, while onButtonClick copies nickname
            // when another name is edited.
            string name = Api.Instance.currentPlayer.dialogName;
            if (string.IsNullOrEmpty(name))
            {
                name = Translation._("Friend");
            }
            searchInput.value = name;
        }
        else if (activeMode == Mode.ChangeFarmName)
        {
            searchPlaceholder.text = Translation._("Your Farm Name");
            string farmName = Api.Instance.currentPlayer.farmName;
            if (string.IsNullOrEmpty(farmName))
            {
                farmName = Translation._("Granny's Farm");
            }
            searchInput.value = farmName;
        }
        else
        {
            searchPlaceholder.text = Translation._("Dog Name");
            string petName = Api.Instance.currentPlayer.petName;
            if (string.IsNullOrEmpty(petName))
            {
                petName = Translation._("Dog");
            }
            searchInput.value = petName;
        }
    }

    public static void createPopUp(GameScene parent, Mode mode, CallbackVoid onCloseCallback = null)
    {
        PopUp.openPopUp<ChangePlayerNamePopUp>(parent, "ChangePlayerNamePopUp", (popup) =>
        {
            popup.init(mode);
           
            // The optional callback runs whenever the popup's close signal fires.
            if(onCloseCallback != null)
            {
                popup.signalOnClose.AddListener(() =>
                {
                    onCloseCallback();
                });
            }
        });
    }
}
