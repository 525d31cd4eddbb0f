/*
 * Order generation limits and value ranges for a level threshold, read from JSON. Each range is a
 * two-element array parsed into an IntPair.
 */
namespace Sources.Builder.Entities
{
	public class OrdersLevelRule : JSONSupport
	{
		public struct IntPair
		{
			public int min;
			public int max;

			public void readFromJSON(JSONArray arr)
			{
				// A missing or shorter array leaves min and max as they were, which is 0 and 0 for
				// a fresh rule.
				if (arr != null && arr.Count >= 2)
				{
					min = arr.getInt(0);
					max = arr.getInt(1);
				}
			}

			public int getRandomInRange()
			{
				// Unity's integer Range excludes its upper bound, so adding 1 makes max reachable;
				// for example, [2, 5] yields values from 2 to 5.
				return UnityEngine.Random.Range(min, max + 1);
			}
		}

		public int minLevel;
		public int maxOrders;
		public int maxItems;
		public IntPair crystalsPerOrder;
		public IntPair normalProfit;
		public float materialsProbability;
		public float extendBarnProbability;
		public int maxExtendBarnCount;
		public IntPair extendBarnProfit;

		public override void fromJSON(JSONObject obj)
		{
			minLevel = obj.getInt("minLevel");
			maxOrders = obj.getInt("maxOrders");
			maxItems = obj.getInt("maxItems");
			// IntPair is a struct field, so readFromJSON fills the rule's own value in place.
			crystalsPerOrder.readFromJSON(obj.getArray("crystalsPerOrder"));
			normalProfit.readFromJSON(obj.getArray("normalProfit"));
			materialsProbability = obj.getFloat("materialsProbability");
			extendBarnProbability = obj.getFloat("extendBarnProbability");
			maxExtendBarnCount = obj.getInt("maxExtendBarnCount");
			extendBarnProfit.readFromJSON(obj.getArray("extendBarnProfit"));
		}
	}
}
