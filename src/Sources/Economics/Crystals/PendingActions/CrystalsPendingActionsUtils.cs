/*
 * Helpers that change a player's crystal count in place. Subtracting clamps the result at zero, so
 * 5 minus 8 leaves 0, while adding is not clamped.
 */
namespace Sources.Economics.Crystals.PendingActions
{
    public static class CrystalsPendingActionsUtils
    {
        public static void subtractCrystals(Player player, int crystals)
        {
            player.crystals -= crystals;
            if (player.crystals < 0)
                player.crystals = 0;
        }
        
        public static void addCrystals(Player player, int crystals)
        {
            player.crystals += crystals;
        }
    }
}
