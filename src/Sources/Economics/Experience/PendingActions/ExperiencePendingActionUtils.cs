/*
 * Adds an amount of experience to a player in place, without any clamping.
 */
namespace Sources.Economics.Experience.PendingActions
{
    public static class ExperiencePendingActionUtils
    {
        public static void addExperience(Player player, int amount)
        {
            player.experience += amount;
        }
    }
}
