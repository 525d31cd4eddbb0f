/*
 * Exposes a coins label for an invite-friend button.
 */
using UnityEngine;

public class InviteFriend : MonoBehaviour {

    public UILabel coinsLabel;

    public void createInviteFriendButton(){
    }
}
