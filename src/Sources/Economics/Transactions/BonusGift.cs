/*
 * Converts a gift of coins, crystals, unlimited-lives time and booster counts to and from JSON.
 * Boosters are written by server id through BoosterManager, so that manager must be ready before
 * either direction runs. title is not read or written.
 */
using System.Collections.Generic;
using Sources.Economics.Boosters;
using Sources.Economics.Transactions;

namespace Sources.Economics.Transactions
{
	public class BonusGift : JSONSupport
	{
		public int coins;
		public int crystals;
		public long unlimitedLivesTime;
		public Dictionary<Booster, int> boosters = new Dictionary<Booster, int>();
		public string title = string.Empty;

		public override JSONObject toJSON()
		{
			JSONObject item = new JSONObject();
			// Only positive amounts are written, so zero fields are left out of the JSON.
			if (coins > 0)
				item.set("coins", coins);

			if (unlimitedLivesTime > 0)
				item.set("unlimitedLives", unlimitedLivesTime);

			if (crystals > 0)
				item.set("crystals", crystals);

			if (boosters.Count > 0)
			{
				JSONArray boostersArray = new JSONArray();

				foreach (KeyValuePair<Booster, int> pair in boosters)
				{
					Booster booster = pair.Key;
					int count = pair.Value;

					JSONObject boost = new JSONObject();
					boost.set("id", BoosterManager.Instance.getServerIdByBooster(booster));
					// Each booster entry is written as { "id": serverId, "q": count }.
					boost.set("q", count);
					boostersArray.Add(boost);
				}

				item.set("boosters", boostersArray);
			}

			return item;
		}

		public override void fromJSON(JSONObject obj)
		{
			// Keys that are absent leave the current field values unchanged.
			if (obj.hasKey("coins"))
				coins = obj.getInt("coins");

			if (obj.hasKey("unlimitedLives"))
				unlimitedLivesTime = obj.getLong("unlimitedLives");

			if (obj.hasKey("crystals"))
				crystals = obj.getInt("crystals");

			if (obj.hasKey("boosters"))
			{
				JSONArray boostersArray = obj.getArray("boosters");

				for (int i = 0; i < boostersArray.Count; i++)
				{
					JSONObject boost = boostersArray.getObject(i);

					int id = boost.getInt("id");
					int q = boost.getInt("q");

					// When both serverId and quantity are present they override id and q, but id
					// and q are still read first.
					if (boost.hasKey("serverId") && boost.hasKey("quantity"))
					{
						id = boost.getInt("serverId");
						q = boost.getInt("quantity");
					}

					Booster booster = BoosterManager.Instance.getBoosterByServerId(id);
					// A repeated server id replaces the earlier count instead of adding to it.
					boosters[booster] = q;
				}
			}
		}
	}
}
