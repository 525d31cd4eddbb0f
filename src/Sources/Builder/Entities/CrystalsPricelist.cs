/*
 * Crystal price list read from JSON: an additionalHour value and a list of price and time pairs.
 */
using System.Collections.Generic;

namespace Sources.Builder.Entities
{
	public class CrystalsPricelist : JSONSupport
	{
		public int additionalHour;
		/// <summary>
		/// Starts as an empty list so prices is non-null before fromJSON, which then replaces it.
		/// </summary>
		public List<CrystalsPriceTime> prices = new List<CrystalsPriceTime>();

		public override void fromJSON(JSONObject obj)
		{
			additionalHour = obj.getInt("additionalHour");
			prices = JSONArray.read<CrystalsPriceTime>(obj.getArray("prices"));
		}
	}

	public class CrystalsPriceTime : JSONSupport
	{
		public int price;
		public long time;

		public override void fromJSON(JSONObject obj)
		{
			price = obj.getInt("price");
			time = obj.getLong("time");
		}
	}
}
