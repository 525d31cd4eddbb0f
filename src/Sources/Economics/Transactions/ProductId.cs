/*
 * Catalogue of real-money product ids (coins, crystals, coin packs, weekend sales and check
 * sales), with sale tables, pack icon and name lookups, and price helpers that query
 * PaymentProvider. init configures the provider singleton, registers every product with a USD
 * price and then starts it. Most prices come from the payments part of
 * PricelistManager.Instance.pricelist, so the price list must already be loaded when init runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sources.Economics.Transactions
{
	public static class ProductId
	{
		/// <summary>
		/// oldPriceId can name another sale id, so a chain may take several steps: ac_sale_2 points
		/// to ac_sale_3, which points to ac_sale_4, which points to coins_55. discount and price
		/// are whole numbers.
		/// </summary>
		public class SalePurchaseInfo
		{
			public string oldPriceId;
			public int discount;
			public int price;
		}

		public const string InApp_Coins1 = "coins_10";
		public const string InApp_Coins2 = "coins_20";
		public const string InApp_Coins5 = "coins_55";
		public const string InApp_Coins10 = "coins_110";
		public const string InApp_Coins20 = "coins_250";
		public const string InApp_Coins40 = "coins_510";
		public const string InApp_Coins100 = "coins_1300";

		public static readonly List<string> InApps_Coins = new List<string>()
		{
			InApp_Coins1,
			InApp_Coins2,
			InApp_Coins5,
			InApp_Coins10,
			InApp_Coins20,
			InApp_Coins40,
			InApp_Coins100,
		};

		public const string InApp_Crystals1 = "crystals_1";
		public const string InApp_Crystals2 = "crystals_2";
		public const string InApp_Crystals5 = "crystals_5";
		public const string InApp_Crystals10 = "crystals_10";
		public const string InApp_Crystals20 = "crystals_20";
		public const string InApp_Crystals40 = "crystals_40";
		public const string InApp_Crystals100 = "crystals_100";

		public static readonly List<string> InApps_Crystals = new List<string>()
		{
			InApp_Crystals1,
			InApp_Crystals2,
			InApp_Crystals5,
			InApp_Crystals10,
			InApp_Crystals20,
			InApp_Crystals40,
			InApp_Crystals100,
		};

		public const string InApp_CoinsPack2 = "coinspack_2";
		public const string InApp_CoinsPack7 = "coinspack_7";
		public const string InApp_CoinsPack16 = "coinspack_16";
		public const string InApp_CoinsPack32 = "coinspack_32";
		public const string InApp_CoinsPack55 = "coinspack_55";
		public const string InApp_CoinsPack100 = "coinspack_100";

		public static readonly List<string> InApps_CoinsPacks = new List<string>()
		{
			InApp_CoinsPack2,
			InApp_CoinsPack7,
			InApp_CoinsPack16,
			InApp_CoinsPack32,
			InApp_CoinsPack55,
			InApp_CoinsPack100,
		};

		/// <summary>
		/// Any id that is not one of the six coin packs gets null, and so does null itself, because
		/// string == accepts null.
		/// </summary>
		public static string coinsPackIconIdById(string coinsPackId)
		{
			if (coinsPackId == InApp_CoinsPack2)
			{
				return "coins-pack1";
			}
			if (coinsPackId == InApp_CoinsPack7)
			{
				return "coins-pack2";
			}
			if (coinsPackId == InApp_CoinsPack16)
			{
				return "coins-pack3";
			}
			if (coinsPackId == InApp_CoinsPack32)
			{
				return "coins-pack4";
			}
			if (coinsPackId == InApp_CoinsPack55)
			{
				return "coins-pack5";
			}
			if (coinsPackId == InApp_CoinsPack100)
			{
				return "coins-pack6";
			}
			return null;
		}

		/// <summary>
		/// Names are passed through Translation._ on each call. Ids that are not coin packs return
		/// null.
		/// </summary>
		public static string coinsPackNameById(string coinsPackId)
		{
			if (coinsPackId == InApp_CoinsPack2)
			{
				return Translation._("Farm Pack");
			}
			if (coinsPackId == InApp_CoinsPack7)
			{
				return Translation._("Village Pack");
			}
			if (coinsPackId == InApp_CoinsPack16)
			{
				return Translation._("Animals Pack");
			}
			if (coinsPackId == InApp_CoinsPack32)
			{
				return Translation._("Super Farm Pack");
			}
			if (coinsPackId == InApp_CoinsPack55)
			{
				return Translation._("Champion Pack");
			}
			if (coinsPackId == InApp_CoinsPack100)
			{
				return Translation._("VIP Pack");
			}
			return null;
		}

		public const string InApp_WeekendSale = "weekend_sale";
		public const string InApp_WeekendSale2 = "weekend_sale_2";
		public const string InApp_WeekendSale3 = "weekend_sale_3";
		public const string InApp_WeekendSale4 = "weekend_sale_4";
		public const string InApp_WeekendSale5 = "weekend_sale_5";
		public const string InApp_WeekendSale6 = "weekend_sale_6";

		/// <summary>
		/// initInApps registers this id at a fixed 5.99 rather than taking its price from the price
		/// list.
		/// </summary>
		public const string InApp_StarterPack = "starter_pack_6";
		public const string InApp_SalePack = "sale_pack";
		public const string InApp_PromoSale = "promo_sale";
		public const string InApp_PiggyBank = "piggy_bank";

		/// <summary>
		/// Registered under PaymentCategory.HigherCheck. Every id here has an entry in checkInfos.
		/// </summary>
		public static readonly List<string> higherCheckIds = new List<string>
		{
			"hc_sale_4",
			"hc_sale_8",
			"hc_sale_16",
			"hc_sale_30",
			"hc_sale_70"
		};

		public static readonly List<string> averageCheckIds = new List<string>
		{
			"ac_sale_2",
			"ac_sale_3",
			"ac_sale_4",
			"ac_sale_7",
			"ac_sale_9",
			"ac_sale_13",
			"ac_sale_19",
			"ac_sale_27"
		};

		public static readonly List<string> weekendSaleIds = new List<string>
		{
			InApp_WeekendSale,
			InApp_WeekendSale2,
			InApp_WeekendSale3,
			InApp_WeekendSale4,
			InApp_WeekendSale5,
			InApp_WeekendSale6
		};

		/// <summary>
		/// Discounts are listed as given, not computed. For example, hc_sale_4 has price 4,
		/// discount 20 and oldPriceId coins_55.
		/// </summary>
		public static readonly Dictionary<string, SalePurchaseInfo> checkInfos = new Dictionary<string, SalePurchaseInfo>
		{
			{ "hc_sale_4", new SalePurchaseInfo { oldPriceId = InApp_Coins5, discount = 20, price = 4} },
			{ "hc_sale_8", new SalePurchaseInfo { oldPriceId = InApp_Coins10, discount = 20, price = 8} },
			{ "hc_sale_16", new SalePurchaseInfo { oldPriceId = InApp_Coins20, discount = 20, price = 16} },
			{ "hc_sale_30", new SalePurchaseInfo { oldPriceId = InApp_Coins40, discount = 20, price = 30} },
			{ "hc_sale_70", new SalePurchaseInfo { oldPriceId = InApp_Coins100, discount = 20, price = 70} },
			{ "ac_sale_2", new SalePurchaseInfo { oldPriceId = "ac_sale_3", discount = 30, price = 2} },
			{ "ac_sale_3", new SalePurchaseInfo { oldPriceId = "ac_sale_4", discount = 30, price = 3} },
			{ "ac_sale_4", new SalePurchaseInfo { oldPriceId = InApp_Coins5, discount = 20, price = 4} },
			{ "ac_sale_7", new SalePurchaseInfo { oldPriceId = InApp_Coins10, discount = 30, price = 7} },
			{ "ac_sale_9", new SalePurchaseInfo { oldPriceId = "ac_sale_13", discount = 30, price = 9} },
			{ "ac_sale_13", new SalePurchaseInfo { oldPriceId = "ac_sale_19", discount = 30, price = 13} },
			{ "ac_sale_19", new SalePurchaseInfo { oldPriceId = "ac_sale_27", discount = 30, price = 19} },
			{ "ac_sale_27", new SalePurchaseInfo { oldPriceId = InApp_Coins40, discount = 30, price = 27} }
		};

		/// <summary>
		/// Only price is set, so oldPriceId is null and discount is 0 for every weekend entry.
		/// </summary>
		public static readonly Dictionary<string, SalePurchaseInfo> weekendInfos = new Dictionary<string, SalePurchaseInfo>
		{
			{ InApp_WeekendSale, new SalePurchaseInfo { price = 2} },
			{ InApp_WeekendSale2, new SalePurchaseInfo { price = 5} },
			{ InApp_WeekendSale3, new SalePurchaseInfo { price = 10} },
			{ InApp_WeekendSale4, new SalePurchaseInfo { price = 20} },
			{ InApp_WeekendSale5, new SalePurchaseInfo { price = 40} },
			{ InApp_WeekendSale6, new SalePurchaseInfo { price = 100} }
		};

		/// <summary>
		/// Throws on a null id, because ContainsKey rejects null keys. An unknown id returns null.
		/// </summary>
		public static SalePurchaseInfo checkInfoById(string id)
		{
			return checkInfos.ContainsKey(id) ? checkInfos[id]: null;
		}

		public static SalePurchaseInfo weekendInfoById(string id)
		{
			return weekendInfos.ContainsKey(id) ? weekendInfos[id] : null;
		}

        /// <summary>
        /// The same lookup as the two methods above, but against any table the caller passes in.
        /// </summary>
        public static SalePurchaseInfo checkPurchaseInfoById(string id, Dictionary<string, SalePurchaseInfo> infos)
        {
            return infos.ContainsKey(id) ? infos[id] : null;
        }

		public static InAppProduct getInAppProduct(string id)
		{
			return PaymentProvider.Instance.getProduct(id);
		}

		/// <summary>
		/// Returns null when the provider has no product registered under the id.
		/// </summary>
		public static InAppPrice priceById(string id)
		{
			InAppProduct product = getInAppProduct(id);
			return product == null? null : product.price;
		}

		/// <summary>
		/// Registers each id at its price-list price minus one cent; for example, a price of 4
		/// becomes 3.99 USD. An id missing from the price list is logged and skipped, so it is
		/// never registered, and the loop continues.
		/// </summary>
		private static void initPurchases(PaymentProvider provider, List<string> ids, PaymentCategory category)
		{
			foreach (string pack_name in ids)
			{
				Purchase purchase = PricelistManager.Instance.pricelist.getPaymentPurchaseById(pack_name);
				if (purchase != null)
				{
					provider.addProduct(pack_name, InAppProduct.create(category, purchase.price - 0.01m, "USD"));
				}
				else
				{
					Debug.LogException(new Exception("InApp price missing in price list " + pack_name));
				}
			}
		}

		public const int StarterPack_Price = 6;

		/// <summary>
		/// Four products are registered at fixed prices that do not depend on the price list. Every
		/// other group goes through initPurchases.
		/// </summary>
		private static void initInApps(PaymentProvider provider)
		{
			initPurchases(provider, InApps_Coins, PaymentCategory.Coins);
			initPurchases(provider, InApps_Crystals, PaymentCategory.Crystals);
			initPurchases(provider, weekendSaleIds, PaymentCategory.WeekendSale);
			provider.addProduct(InApp_StarterPack, InAppProduct.create(PaymentCategory.Transaction_1, 5.99M, "USD"));
			provider.addProduct(InApp_SalePack, InAppProduct.create(PaymentCategory.SeasonalSale, 5.99M, "USD"));
			provider.addProduct(InApp_PromoSale, InAppProduct.create(PaymentCategory.Transaction_1, 0.99M, "USD"));
			provider.addProduct(InApp_PiggyBank, InAppProduct.create(PaymentCategory.Coins, 5.99M, "USD"));
			initPurchases(provider, averageCheckIds, PaymentCategory.AverageCheck);
			initPurchases(provider, higherCheckIds, PaymentCategory.HigherCheck);
			initPurchases(provider, InApps_CoinsPacks, PaymentCategory.CoinsPack);
		}

		/// <summary>
		/// configure runs before products are added, and init runs after, so the provider starts
		/// with the full catalogue.
		/// </summary>
		public static void init()
		{
			PaymentProvider paymentProvider = PaymentProvider.Instance;
			PaymentProvider.Params providerParams = new PaymentProvider.Params();
			providerParams.googlePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
			providerParams.storePrefix = string.Empty;
			paymentProvider.configure(providerParams);
			initInApps(paymentProvider);
			paymentProvider.init();
		}
	}
}
