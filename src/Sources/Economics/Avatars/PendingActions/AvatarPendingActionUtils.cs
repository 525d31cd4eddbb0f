/*
 * Sets the player's avatar, replacing a negative value with 1; zero is kept.
 */
namespace Sources.Economics.Avatars.PendingActions {
    public class AvatarPendingActionUtils {
        public static void setAvatar(Player player, int avatar) {
            player.avatar = avatar;
            if (player.avatar < 0)
                player.avatar = 1;
        }
    }
}
