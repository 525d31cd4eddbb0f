/*
 * Helpers through which pending actions change the barn quantities of a given player.
 * subtractIngredients subtracts each listed quantity in turn, and a null list changes nothing.
 */
using System.Collections.Generic;
using Sources.Builder.Entities;

namespace Sources.Builder.Barn.PendingActions
{
    public static class BarnPendingActionsUtils
    {
        public static void addProduct(Player player, int productId, int quantity)
        {
            player.builder.barn.addProduct(productId, quantity);
        }

        public static void subtractProduct(Player player, int productId, int quantity)
        {
            player.builder.barn.subtractProduct(productId, quantity);
        }

        public static void subtractIngredients(Player player, List<ProductQuantity> ingredients)
        {
            if (ingredients == null)
                return;
            // A product listed twice is subtracted twice, once for each entry.
            foreach (var item in ingredients)
                subtractProduct(player, item.productId, item.quantity);
        }
    }
}
