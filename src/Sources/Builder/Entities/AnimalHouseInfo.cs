/*
 * Describes an animal house read from JSON. Given a player's PlayerAnimalHouse, it works out which
 * animal slots are open and which one can be bought next.
 */
using System.Collections.Generic;

namespace Sources.Builder.Entities
{
	public class AnimalHouseInfo : JSONSupport
	{
		public int id;
		public string idName;
		public string title => Translation._(idName);

		public int productId;
		public int ingredientId;
		public List<int>	priceAnimal;

		public int	freeAnimals;
		
		public long productionTime;

		public override void fromJSON(JSONObject obj)
		{
			id = obj.getInt("id");
			productId = obj.getInt("product");
			ingredientId = obj.getInt("ingredient");
			priceAnimal = JSONArray.readInt(obj.getArray("priceAnimal"));
			idName = obj.getString("name");
			freeAnimals = obj.getInt("freeAnimals");
			productionTime = obj.getLong("productionTime");
		}

		public int getTotalAnimals()
		{
			// For example, 2 free animals and prices [10, 20, 30] give 5 animals in all.
			return freeAnimals + priceAnimal.Count;
		}

		public int getAvailableAnimals(PlayerAnimalHouse playerAnimalHouse)
		{
			return playerAnimalHouse.animalUpgrades + freeAnimals;
		}

		public bool isAnimalUnlocked(PlayerAnimalHouse playerAnimalHouse, int animalId)
		{
			var availableAnimals = getAvailableAnimals(playerAnimalHouse);
			return animalId < availableAnimals;
		}

		public bool isAnimalCanBePurchased(PlayerAnimalHouse playerAnimalHouse, int animalId, out int price)
		{
			price = 0;
			// Only the slot right after the ones already bought can be purchased. With 2 free
			// animals and 1 upgrade, animal 3 maps to index 1 and costs priceAnimal[1]. Animal 4
			// maps to index 2 and returns false, and once every priced animal is bought, none can
			// be purchased.
			int shelfIndex = animalId - freeAnimals;
			int availableShelves = playerAnimalHouse.animalUpgrades;

			if (availableShelves < priceAnimal.Count && shelfIndex == availableShelves) // if number of purchased animals is less than max upgrades
			{
				price = priceAnimal[shelfIndex];
				return true;
			}

			return false;
		}
	}

}
