using Sources.Builder.Entities;

namespace Sources.Builder.Factory.PendingActions
{
	public static class FactoryPendingActionUtils
	{
		/// <summary>
		/// Removes a product from the box.
		/// </summary>
		/// <param name="playerFactory">Factory to produce the product</param>
		/// <param name="productId">Id of product to be removed from the box</param>
		/// <returns>True, if operation was successful, otherwise - false</returns>
		public static bool removeProductFromBox(PlayerFactory playerFactory, int productId)
		{
			if (playerFactory.boxContent.Count > 0
				&& playerFactory.boxContent[0] == productId)
			{
				playerFactory.boxContent = playerFactory.boxContent.GetRange(1, playerFactory.boxContent.Count - 1);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Sets an active product in the factory.
		/// </summary>
		/// <param name="playerFactory">Factory to change</param>
		/// <param name="productId">Id of active product</param>
		/// <param name="actionTime">Time of the action</param>
		public static void setActiveProduct(PlayerFactory playerFactory, int productId, long actionTime)
		{
			playerFactory.activeProductId = productId;
			playerFactory.activeProductTime = actionTime;
		}

		/// <summary>
		/// Removes an active product from the factory.
		/// </summary>
		/// <param name="playerFactory">Factory to change</param>
		public static void removeActiveProduct(PlayerFactory playerFactory)
		{
			playerFactory.activeProductId = 0;
		}

		/// <summary>
		/// Gets product id on a shelf.
		/// </summary>
		/// <param name="playerFactory">Factory to get product from</param>
		/// <param name="shelfId">Id of the shelf</param>
		public static int getProductIdOnShelf(PlayerFactory playerFactory, int shelfId)
		{
			if (shelfId >= 0
				&& shelfId < playerFactory.shelfContent.Count)
			{
				return playerFactory.shelfContent[shelfId];
			}
			
			return 0;
		}

		/// <summary>
		/// Extends a factory.
		/// </summary>
		/// <param name="playerFactory">Factory to extend</param>
		/// <param name="type">Type of the extension</param>
		public static void addFactoryExtension(PlayerFactory playerFactory, FactoryExtensionType type)
		{
			// Box extension
			if (type == FactoryExtensionType.ExtendBoxes)
			{
				playerFactory.boxUpgrades++;
			}
			else
			{
				// Shelf extension
				if (type == FactoryExtensionType.ExtendShelves)
				{
					playerFactory.shelfUpgrades++;
				}
			}
		}

		/// <summary>
		/// Sets a shelf content.
		/// </summary>
		/// <param name="playerFactory">Factory to be changed</param>
		/// <param name="shelfId">Id of the shelf</param>
		/// <param name="productId">Id of the product</param>
		public static void setProductOnShelf(PlayerFactory playerFactory, int shelfId, int productId)
		{
			if (shelfId >= 0)
			{
				// If shelf count is less than shelfId, we need to add empty shelves
				while (shelfId >= playerFactory.shelfContent.Count)
				{
					playerFactory.shelfContent.Add(0);
				}

				playerFactory.shelfContent[shelfId] = productId;
			}
		}

		/// <summary>
		/// Adds a product to the box.
		/// </summary>
		/// <param name="playerFactory">Factory to be changed</param>
		/// <param name="productId">Id of the product to be added to the box</param>
		public static void addProductToBox(PlayerFactory playerFactory, int productId)
		{
			playerFactory.boxContent.Add(productId);
		}
	}
}
