/*
 * Holds the server price list as two lists of Purchase records, "inner" and "payments", and
 * indexes each by id in a private dictionary. fromJSON fills the lists from the matching JSON
 * arrays and builds the indexes, and toJSON writes the lists back out. The two lookup methods
 * search only the dictionaries, so a list assigned directly is not searchable until it goes
 * through fromJSON or addMissingElementsFrom. Merging takes entries from another instance's
 * indexes and adds only ids that are absent here.
 */
using System.Collections.Generic;
using UnityEngine;
using Sources.Economics.Coins;
using Sources.Economics.Boosters;

namespace Sources.Economics.Transactions
{
	public class PurchasesFromBackend : JSONSupport
	{
		public List<Purchase> innerPurchases;
		public List<Purchase> paymentsPurchases;

		private readonly Dictionary<string, Purchase> idsToInnerPurchases = new Dictionary<string, Purchase>();
		private readonly Dictionary<string, Purchase> idsToPaymentPurchases = new Dictionary<string, Purchase>();

		public PurchasesFromBackend()
		{
		}

		/// <summary>
		/// Reads the source's dictionaries rather than its lists, so only entries that the source
		/// indexed are carried over. On a duplicate id the local entry wins, and each list is
		/// created on first use.
		/// </summary>
		public void addMissingElementsFrom(PurchasesFromBackend sourcePurchasesFromBackend)
		{
			foreach (KeyValuePair<string, Purchase> pair in sourcePurchasesFromBackend.idsToInnerPurchases)
			{
				if (!idsToInnerPurchases.ContainsKey(pair.Key))
				{
					idsToInnerPurchases[pair.Key] = pair.Value;
					if (innerPurchases == null)
						innerPurchases = new List<Purchase>();
					innerPurchases.Add(pair.Value);
				}
			}

			foreach (KeyValuePair<string, Purchase> pair in sourcePurchasesFromBackend.idsToPaymentPurchases)
			{
				if (!idsToPaymentPurchases.ContainsKey(pair.Key))
				{
					idsToPaymentPurchases[pair.Key] = pair.Value;
					if (paymentsPurchases == null)
						paymentsPurchases = new List<Purchase>();
					paymentsPurchases.Add(pair.Value);
				}
			}
		}

		public override JSONObject toJSON()
		{
			JSONObject json = new JSONObject();

			if (innerPurchases != null)
			{
				json.set("inner", JSONArray.toArray(innerPurchases));
			}

			if (paymentsPurchases != null)
			{
				json.set("payments", JSONArray.toArray(paymentsPurchases));
			}

			return json;
		}

		/// <summary>
		/// The lists are replaced, but the dictionaries are not cleared, so on a second load an id
		/// that is already indexed keeps its earlier object and is logged as wrong.
		/// </summary>
		public override void fromJSON(JSONObject obj)
		{
			if (obj.hasKey("inner"))
			{
				innerPurchases = JSONArray.read<Purchase>(obj.getArray("inner"));
				addToDictionary(innerPurchases, idsToInnerPurchases);
			}
			if (obj.hasKey("payments"))
			{
				paymentsPurchases = JSONArray.read<Purchase>(obj.getArray("payments"));
				addToDictionary(paymentsPurchases, idsToPaymentPurchases);
			}
		}

		public Purchase getPaymentPurchaseById(string id)
		{
			// The null check is needed because Dictionary.ContainsKey throws on a null key;
			// unknown ids return null.
			if (id == null || !idsToPaymentPurchases.ContainsKey(id))
			{
				return null;
			}
			return idsToPaymentPurchases[id];
		}

		public Purchase getInnterPurchaseById(string id)
		{
			if (id == null || !idsToInnerPurchases.ContainsKey(id))
			{
				return null;
			}
			return idsToInnerPurchases[id];
		}

		private void addToDictionary(List<Purchase> purchases, Dictionary<string, Purchase> dictionary)
		{
			if (purchases == null)
			{
				return;
			}

			foreach (var purchase in purchases)
			{
				// Null entries, null ids and repeated ids are skipped and logged, so the first
				// occurrence of an id is the one that lookups return.
				if (purchase != null && purchase.id != null && !dictionary.ContainsKey(purchase.id))
				{
					dictionary.Add(purchase.id, purchase);
				}
				else
				{
					Debug.LogError("wrong purchase");
				}
			}
		}
	}
}
