/*
 * Holds one field's product and time, and converts lists of fields to and from JSON arrays in
 * which each field is a two-element array of product then time.
 */
using System.Collections.Generic;

namespace Sources.Builder.Fields {
	public class PlayerField {
		public long time;
		public int product;

		public void convertToLocalTime(long serverTime, long localTime) {
			// A zero time is left unconverted.
			if (time != 0) {
				time = Player.convertTime(time, serverTime, localTime);
			}
		}

		private const int SCHEMA_PRODUCT_ID = 0;
		private const int SCHEMA_TIME = 1;

		public static List<PlayerField> fromJSON(JSONArray arr) {
			var res = new List<PlayerField>();
			if (arr == null) {
				return res;
			}

			for (int i = 0; i < arr.Count; i++) {
				var arrayField = arr.getArray(i);
				// Entries with fewer than two elements are dropped, so a malformed entry never
				// yields a field.
				if (arrayField.Count >= 2) {
					res.Add(new PlayerField {
						product = arrayField.getInt(0),
						time = arrayField.getLong(1)
					});
				}
			}

			return res;
		}

		public static JSONArray toJSON(List<PlayerField> arr) {
			var result = new JSONArray();
			foreach (var field in arr) {
				var serialized = new JSONArray();
				serialized.root.Add(field.product);
				serialized.root.Add(field.time);
				result.root.Add(serialized.root);
			}

			return result;
		}
	}
}
