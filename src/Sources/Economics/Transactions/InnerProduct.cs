/*
 * InnerProduct describes a coin-priced item: its price, category, optional confirmation popup
 * info, booster quantities, unlimited-lives duration and server id, with JSON round-tripping of
 * some of these fields. ProductId_Inner builds these products from PricelistManager. The lives and
 * extra-move properties build a fresh product on every read using the current price. Booster
 * products are built once per booster in four sizes and cached, together with each booster's
 * display info. SignalInnerProduct is a UnityEvent that carries one product.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Sources.Economics.Boosters;
using Sources.Backend.PendingActions;
using Sources.Economics.Transactions.PendingActions;

namespace Sources.Economics.Transactions
{
	public class InnerProduct : JSONSupport
	{
		public int coinsPrice;
		public PaymentCategory category;
		public PaymentConfirmationInfo confirmationInfo;
		public Dictionary<Booster, int> boosterBenefits;
		public long unlimitedLivesTime;
		public string serverId = string.Empty;

		/// <summary>
		/// Sets the quantity for the booster, replacing any earlier value rather than adding to it.
		/// </summary>
		public void addBoosterQuantity(Booster booster, int quantity)
		{
			if (boosterBenefits == null)
				boosterBenefits = new Dictionary<Booster, int>();
			boosterBenefits[booster] = quantity;
		}

		/// <summary>
		/// "coins" and "id" are always written, and boosters are written as [boosterInt, quantity]
		/// pairs. category and confirmationInfo are not serialized, so they are lost on a round
		/// trip.
		/// </summary>
		public override JSONObject toJSON()
		{
			JSONObject json = new JSONObject();

			json.set("coins", coinsPrice);
			json.set("id", serverId);

			if (boosterBenefits != null)
			{
				var benefits = new JSONArray();

				foreach (KeyValuePair<Booster, int> benefit in boosterBenefits)
				{
					var booster = benefit.Key;
					var quantity = benefit.Value;

					benefits.root.Add(new List<object> {
						(int)booster,
						quantity
					});
				}

				json.set("boosters", benefits);
			}

			// A lives duration of zero or less is left out; fromJSON then leaves
			// unlimitedLivesTime at its current value.
			if (unlimitedLivesTime > 0)
			{
				json.set("livesDuration", unlimitedLivesTime);
			}

			return json;
		}

		/// <summary>
		/// "coins" and "id" are read unconditionally. boosterBenefits is replaced only when
		/// "boosters" is present; otherwise the earlier dictionary stays.
		/// </summary>
		public override void fromJSON(JSONObject obj)
		{
			coinsPrice = obj.getInt("coins");
			serverId = obj.getString("id");

			if (obj.hasKey("boosters"))
			{
				boosterBenefits = new Dictionary<Booster, int>();

				JSONArray array = obj.getArray("boosters");

				for (int i = 0; i < array.Count; i++)
				{
					JSONArray boosterGift = array.getArray(i);
					// Pairs with fewer than two elements are skipped. A repeated booster keeps the
					// last quantity read.
					if (boosterGift.Count >= 2)
					{
						boosterBenefits[(Booster)boosterGift.getInt(0)] = boosterGift.getInt(1);
					}
				}
			}
			if (obj.hasKey("livesDuration"))
			{
				unlimitedLivesTime = obj.getLong("livesDuration");
			}
		}

	}

	[System.Serializable]
	public class SignalInnerProduct : UnityEvent<InnerProduct>
	{
	}

	public static class ProductId_Inner
	{
		/// <summary>
		/// Both caches are filled on first request and never cleared, so a price list loaded later
		/// does not reach booster products that are already built.
		/// </summary>
		private static readonly Dictionary<Booster, List<InnerProduct>> _booster_purchases = new Dictionary<Booster, List<InnerProduct>>();
		private static readonly Dictionary<Booster, BoosterInfo> _booster_infos = new Dictionary<Booster, BoosterInfo>();

		/// <summary>
		/// Builds and caches on the first call for a booster. A booster without a mapping caches
		/// null.
		/// </summary>
		public static List<InnerProduct> getBoosterPurhcases(Booster booster)
		{
			if (!_booster_purchases.ContainsKey(booster))
			{
				_booster_purchases.Add(booster, createBoosterPurchases(booster));
			}
			return _booster_purchases[booster];
		}

		public static BoosterInfo getBoosterInfo(Booster booster)
		{
			if (!_booster_infos.ContainsKey(booster))
			{
				_booster_infos.Add(booster, createBoosterInfo(booster));
			}
			return _booster_infos[booster];
		}

		/// <summary>
		/// Every read creates a new product whose price is fetched from PricelistManager at that
		/// moment.
		/// </summary>
		public static InnerProduct RefillLivesSmall
		{
			get
			{
				InnerProduct product = new InnerProduct();

				product.serverId = "refill_lives_small";
				product.coinsPrice = PricelistManager.Instance.getPriceById(product.serverId, PricelistManager.Type.Inner);
				product.category = PaymentCategory.Lives;

				return product;
			}
		}

		public static InnerProduct RefillLivesFull
		{
			get
			{
				InnerProduct product = new InnerProduct();

				product.serverId = "refill_lives";
				product.coinsPrice = PricelistManager.Instance.getPriceById(product.serverId, PricelistManager.Type.Inner);
				product.category = PaymentCategory.Lives;

				return product;
			}
		}

		public static InnerProduct AdditionalMoves
		{
			get
			{
				InnerProduct product = new InnerProduct();

				product.serverId = "additional_moves";
				product.coinsPrice = PricelistManager.Instance.getPriceById(product.serverId, PricelistManager.Type.Inner);
				product.category = PaymentCategory.Moves;

				return product;
			}
		}

		public static InnerProduct AdditionalMovesDiscount
		{
			get
			{
				InnerProduct product = new InnerProduct();

				product.serverId = "additional_moves_discount";
				product.coinsPrice = PricelistManager.Instance.getPriceById(product.serverId, PricelistManager.Type.Inner);
				product.category = PaymentCategory.Moves_Discount;

				return product;
			}
		}

		public static InnerProduct AdditionalMoves2
		{
			get
			{
				InnerProduct product = new InnerProduct();

				product.serverId = "additional_moves_2";
				product.coinsPrice = PricelistManager.Instance.getPriceById(product.serverId, PricelistManager.Type.Inner);
				product.category = PaymentCategory.Moves;

				return product;
			}
		}

		public static InnerProduct AdditionalMoves3
		{
			get
			{
				InnerProduct product = new InnerProduct();

				product.serverId = "additional_moves_3";
				product.coinsPrice = PricelistManager.Instance.getPriceById(product.serverId, PricelistManager.Type.Inner);
				product.category = PaymentCategory.Moves;

				return product;
			}
		}

		public static InnerProduct AdditionalMoves4
		{
			get
			{
				InnerProduct product = new InnerProduct();

				product.serverId = "additional_moves_4";
				product.coinsPrice = PricelistManager.Instance.getPriceById(product.serverId, PricelistManager.Type.Inner);
				product.category = PaymentCategory.Moves;

				return product;
			}
		}

		/// <summary>
		/// Reads the inner purchase directly so that both its price and its gift's unlimited-lives
		/// time are used. If the id is absent, both are 0.
		/// </summary>
		public static InnerProduct AdditionalMovesNoLivesDiscount
		{
			get
			{
				InnerProduct product = new InnerProduct();

				product.serverId = "additional_moves_no_lives_discount";

				PurchasesFromBackend pricelist = PricelistManager.Instance.pricelist;

				Purchase purchase = pricelist.getInnterPurchaseById(product.serverId);
				if (purchase != null)
				{
					product.coinsPrice = purchase.price;
					product.unlimitedLivesTime = purchase.gift.unlimitedLivesTime;
				}
				else
				{
					product.coinsPrice = 0;
					product.unlimitedLivesTime = 0;
				}

				product.category = PaymentCategory.Moves_Discount;

				return product;
			}
		}

		private static InnerProduct createBoosterProduct(BoosterInfo info, Purchase item)
		{
			InnerProduct result = new InnerProduct();

			// item must not be null; if a size id is missing from the price list, this line
			// throws.
			Dictionary<Booster, int> boosterGifts = item.gift.boosters;

			int count = 0;

			// count ends up as the last value enumerated; with a single entry, that is its
			// quantity. The gift's booster key is ignored, and info.booster is used instead.
			if (boosterGifts != null && item.gift.boosters.Count > 0)
			{
				foreach (int boostersCount in boosterGifts.Values)
				{
					count = boostersCount;
				}
			}

			result.confirmationInfo = info.createConfirmation(count);
			result.category = PaymentCategory.Boosters;
			result.coinsPrice = item.price;
			result.serverId = item.id;
			result.addBoosterQuantity(info.booster, count);

			return result;
		}

		/// <summary>
		/// Builds four sizes in a fixed order; for example, "bomb" looks up bomb_x1, bomb_x3,
		/// bomb_x9 and bomb_x18.
		/// </summary>
		private static List<InnerProduct> defineBooster(BoosterInfo info, string server_id)
		{
			List<InnerProduct> result = new List<InnerProduct>();
			PurchasesFromBackend pricelist = PricelistManager.Instance.pricelist;
			result.Add(createBoosterProduct(info, pricelist.getInnterPurchaseById(server_id + "_x1")));
			result.Add(createBoosterProduct(info, pricelist.getInnterPurchaseById(server_id + "_x3")));
			result.Add(createBoosterProduct(info, pricelist.getInnterPurchaseById(server_id + "_x9")));
			result.Add(createBoosterProduct(info, pricelist.getInnterPurchaseById(server_id + "_x18")));
			return result;
		}

		/// <summary>
		/// Only five boosters have server prefixes. Any other booster returns null, and
		/// getBoosterPurhcases caches that null.
		/// </summary>
		private static List<InnerProduct> createBoosterPurchases(Booster booster)
		{
			BoosterInfo info = getBoosterInfo(booster);
			if (booster == Booster.Bomb)
			{
				return defineBooster(info, "bomb");
			}
			if (booster == Booster.Stripes)
			{
				return defineBooster(info, "stripes");
			}
			if (booster == Booster.Start_Moves5)
			{
				return defineBooster(info, "start_moves5");
			}
			if (booster == Booster.Start_BombStripe)
			{
				return defineBooster(info, "start_bomb");
			}
			if (booster == Booster.Start_Super)
			{
				return defineBooster(info, "start_super");
			}
			return null;
		}

		/// <summary>
		/// A booster with no branch gets an info object with only booster set. purchaseLabel stays
		/// an untranslated template containing the {added_count} token.
		/// </summary>
		private static BoosterInfo createBoosterInfo(Booster booster)
		{
			BoosterInfo info = new BoosterInfo();
			info.booster = booster;
			if (booster == Booster.Bomb)
			{
				info.title = Translation._("Shovel");
				info.description = Translation._("The Shovel can destroy any content of the cell.");
				info.usageDescription = Translation._("You should choose the cell, which you want to destroy.");
				info.purchaseLabel = "+{added_count} Shovel";
			}
			else if (booster == Booster.Stripes)
			{
				info.title = Translation._("Tractor");
				info.description = Translation._("The Tractor will help remove one column and one row of vegetables.");
				info.usageDescription = Translation._("You can click anywhere to clear the row and the column.");
				info.purchaseLabel = "+{added_count} Tractor";
			}
			else if (booster == Booster.Start_Moves5)
			{
				info.title = Translation._("Additional moves");
				info.description = Translation._("When activated you will have 5 additional moves on the level.");
				info.purchaseLabel = "+{added_count} Additional moves";
			}
			else if (booster == Booster.Start_BombStripe)
			{
				info.title = Translation._("Vegetables Duet");
				info.description = Translation._("When activated you will have two special vegetables on the table.");
				info.purchaseLabel = "+{added_count} Vegetables Duet";
			}
			else if (booster == Booster.Start_Super)
			{
				info.title = Translation._("Magic Vegetable");
				info.description = Translation._("When activated you will have one Magic Vegetable on the table");
				info.purchaseLabel = "+{added_count} Magic Vegetable";
			}
			return info;
		}
	}
}
