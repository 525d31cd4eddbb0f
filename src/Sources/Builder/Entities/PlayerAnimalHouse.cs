/*
 * A player's state for one animal house: the number of animal upgrades bought and one time per
 * animal slot. Lists of houses are read from and written to JSON as arrays of [times,
 * [animalUpgrades]] pairs, and stored times can be shifted from server time to local time.
 */
using System.Collections.Generic;

namespace Sources.Builder.Entities
{
	public class PlayerAnimalHouse
	{
		public int animalUpgrades;

		private List<long>	times	= new List<long>();

		const int TIMES_SUBARRAY = 0;
		const int INFO_SUBARRAY = 1;

		public long getAnimalTime(int animalId)
		{
			if (animalId < times.Count)
			{
				return times[animalId];
			}

			return 0;
		}

		public void setAnimalTime(int animalId, long time)
		{
			// Grows the list with zeros so any slot index can be written; for example, setting
			// slot 3 on an empty list first adds four zeros.
			while(animalId >= times.Count) 
			{
				times.Add(0);	
			}
			times[animalId] = time;	
		}

		void readFromJSON(JSONArray animalHouseArray)
		{
			// Both subarrays are needed; otherwise the house keeps no times and zero upgrades.
			if (animalHouseArray.Count >= 2)
			{
				times = JSONArray.readLong(animalHouseArray.getArray(TIMES_SUBARRAY));
				
				JSONArray infoArray = animalHouseArray.getArray(INFO_SUBARRAY);
				if (infoArray != null && infoArray.Count >= 1)
				{
					animalUpgrades = infoArray.getInt(0);
				}
			}
		}

		JSONArray saveToJSON()
		{
			JSONArray res = new JSONArray();

			res.root.Add(times);
			res.root.Add(new List<int> { animalUpgrades });

			return res;
		}

		public void convertToLocalTime(long serverTime, long localTime)
		{
			for (int i = 0; i < times.Count; i++)
			{
				// Zero marks an unset slot here, so it is left unconverted.
				if (times[i] != 0)
				{
					times[i] = Player.convertTime(times[i], serverTime, localTime);
				}
			}
		}

		public static List<PlayerAnimalHouse> readAnimalHouses(JSONArray arr)
		{
			List<PlayerAnimalHouse> res = new List<PlayerAnimalHouse>();

			if (arr != null)
			{
				for (int i = 0; i < arr.Count; i++)
				{
					JSONArray array = arr.getArray(i);
					PlayerAnimalHouse playerAnimalHouse = new PlayerAnimalHouse();

					// A null entry still adds a house with default values, which keeps list
					// positions aligned with the JSON.
					if (array != null)
					{
						playerAnimalHouse.readFromJSON(array);
					}

					res.Add(playerAnimalHouse);
				}
			}

			return res;
		}

		public static JSONArray saveAnimalHouses(List<PlayerAnimalHouse> animalHouses)
		{
			JSONArray res = new JSONArray();
			foreach(PlayerAnimalHouse playerAnimalHouse in animalHouses)
			{
				res.root.Add(playerAnimalHouse.saveToJSON().root);
			}

			return res;
		}
	}
}
