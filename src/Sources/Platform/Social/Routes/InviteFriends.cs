/*
 * Inviting social friends into the game: the platform's own invite dialog, and a launch prompt
 * (InviteFriendsPopUp) from level GameStory.Invite_Friends_PopUp_MinLevel on, shown on a fresh
 * start every few launches until the player has invited, and not right after another prompt.
 */
namespace Sources.Platform.Social.Routes
{
    public static class InviteFriends
    {
        private const int LaunchesBetweenPrompts = 10;

        public static void showNativeInviteFriends()
        {
            SocialRequests.Instance.inviteFriends(Translation._("Invite friends to play together."), new System.Collections.Generic.List<string>(), success =>
            {
                if (success)
                    InviteFriendsPopUp.markInvited();
            });
        }

        public static void miniRouteInvite(GameScene scene, MiniRouteParams args, CallbackVoid callback)
        {
            int launch = Api.Instance.currentPlayer.launch;
            int lastShown = InviteFriendsPopUp.getLastShownLaunch();
            bool show = args.freshStart && !args.rateGamePopUpWasJustShown && !args.likePopUpWasJustShown
                && !InviteFriendsPopUp.isInvited()
                && LevelManager.Instance.playerNextLevel >= GameStory.Invite_Friends_PopUp_MinLevel
                && (lastShown == 0 || launch - lastShown >= LaunchesBetweenPrompts);
            if (!show)
            {
                callback();
                return;
            }
            args.inviteFriendsPopUpWasJustShown = true;
            bool ended = false;
            CallbackVoid end = () =>
            {
                if (!ended)
                {
                    ended = true;
                    callback();
                }
            };
            InviteFriendsPopUp.create(scene, 0, () =>
            {
                showNativeInviteFriends();
                end();
            }, end);
        }
    }
}
