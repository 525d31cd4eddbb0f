/*
 * Applies coin changes to a player; subtraction floors the balance at zero, while addition has no
 * bound.
 */
namespace Sources.Economics.Coins.PendingActions
{
	public static class CoinsPendingActionUtils
	{
		public static void subtractCoins(Player player, int coins)
		{
			player.coins -= coins;

			if (player.coins < 0)
				player.coins = 0;
		}

		public static void addCoins(Player player, int coins)
		{
			player.coins += coins;
		}
	}
}
