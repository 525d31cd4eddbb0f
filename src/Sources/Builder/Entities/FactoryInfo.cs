/*
 * Describes a factory read from JSON. Given a player's PlayerFactory, it works out how many
 * shelves and boxes are open and which single shelf or box can be bought next. Shelves and boxes
 * follow the same rule: free ones come first, then priced ones unlock in list order.
 */
using System.Collections.Generic;

namespace Sources.Builder.Entities
{
	public class FactoryInfo : JSONSupport
	{
		public int id;
		public string idName;
		public string title => Translation._(idName);
		
		public List<int> productsIds;
		public List<int> priceBox;
		public List<int> priceShelf;
		public int freeShelves;
		public int freeBoxes;

		public override void fromJSON(JSONObject obj)
		{
			id = obj.getInt("id");
			productsIds = JSONArray.readInt(obj.getArray("products"));
			priceBox = JSONArray.readInt(obj.getArray("priceBox"));
			priceShelf = JSONArray.readInt(obj.getArray("priceShelf"));
			idName = obj.getString("name");
			freeShelves = obj.getInt("freeShelves");
			freeBoxes = obj.getInt("freeBoxes");
		}

		public int getTotalShelves()
		{
			// For example, 1 free shelf and prices [5, 8] give 3 shelves.
			return freeShelves + priceShelf.Count;
		}

		public int getTotalBoxes()
		{
			return freeBoxes + priceBox.Count;
		}

		public int getAvailableShelves(PlayerFactory playerFactory)
		{
			return playerFactory.shelfUpgrades + freeShelves;
		}

		public int getAvailableBoxes(PlayerFactory playerFactory)
		{
			return playerFactory.boxUpgrades + freeBoxes;
		}

		public bool isShelfUnlocked(PlayerFactory playerFactory, int shelfId)
		{
			int availableShelves = getAvailableShelves(playerFactory);
			return shelfId < availableShelves;
		}

		public bool isBoxUnlocked(PlayerFactory playerFactory, int boxId)
		{
			// Gives the same count as getAvailableBoxes, computed inline.
			int availableBoxes = playerFactory.boxUpgrades + freeBoxes;
			return boxId < availableBoxes;
		}

		public bool isShelfCanBePurchased(PlayerFactory playerFactory, int shelfId, out int price)
		{
			price = 0;
			// Only the first unbought priced shelf qualifies. With 1 free shelf and 0 upgrades,
			// shelf 1 maps to index 0 and costs priceShelf[0], while shelf 2 maps to index 1 and
			// returns false.
			int shelfIndex = shelfId - freeShelves;
			int availableShelves = playerFactory.shelfUpgrades;

			if (availableShelves < priceShelf.Count && shelfIndex == availableShelves) // если кол-во доступных полок меньше чем максимальное улучшений
			{
				price = priceShelf[shelfIndex];
				return true;
			}

			return false;
		}

		public bool isBoxCanBePurchased(PlayerFactory playerFactory, int boxId, out int price)
		{
			price = 0;
			// Same rule for boxes; shelfIndex here is the box's position in priceBox.
			int shelfIndex = boxId - freeBoxes;
			int availableBoxes = playerFactory.boxUpgrades;

			if (availableBoxes < priceBox.Count && shelfIndex == availableBoxes) // если кол-во доступных ящиков меньше чем максимальное улучшений
			{
				price = priceBox[shelfIndex];
				return true;
			}

			return false;
		}
	}
}
