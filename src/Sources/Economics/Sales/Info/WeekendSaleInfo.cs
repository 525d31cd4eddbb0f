/*
 * Describes the weekend sale: it may start from Friday 20:00 to Sunday 22:00 local time for
 * players whose next level is at least 12, and it ends on Sunday at 22:00. Prices come from the
 * in-app product whose id is read once, when the object is built. The old price is the current
 * price raised by a save fraction from SaleManager, and the discount percentage is worked back
 * from the two prices.
 */
using System;
using Sources.Economics.Transactions;
using Sources.Economics.Sales.Info;
using Sources.Economics.Boosters;

namespace Sources.Economics.Sales.Info
{
	public class WeekendSaleInfo : ISaleInfo
	{
		public const string SaleId = "WeekendSale";
		private readonly string purchaseId;

		/// <summary>
		/// If PaymentsManager has no weekend purchase, purchaseId stays null for the object's whole
		/// life.
		/// </summary>
		public WeekendSaleInfo()
		{
			Purchase purchase = PaymentsManager.Instance.getWeekendSale();
			if (purchase != null)
				this.purchaseId = purchase.id;
		}

		public string getSaleId()
		{
			return WeekendSaleInfo.SaleId;
		}

		public string getSaleTitle()
		{
			return Translation._("Weekend Sale");
		}

		public string getPurchaseId()
		{
			return this.purchaseId;
		}

		public bool getStartCondition()
		{
			if (LevelManager.Instance.playerNextLevel < 12)
				return false;

			DateTime now = DateTime.Now;
			DayOfWeek day = now.DayOfWeek;
			int hour = now.Hour;

			bool isGoodLevel = SaleManager.Instance.levelIsAppropriate();
			// && binds tighter than ||, so each day is checked with its own hour limit.
			bool isGoodDay = day == DayOfWeek.Friday && hour >= 20 || day == DayOfWeek.Saturday || day == DayOfWeek.Sunday && hour < 22;

			return isGoodLevel && isGoodDay;
		}

		public long getDuration()
		{
			DateTime now = DateTime.Now;
			int day = (int)now.DayOfWeek;

			// Sunday is 0, so from Friday (5) this adds 2 days to reach Sunday; on Sunday the
			// current date is kept.
			int daysUntilStart = 7 - day;
			if (day != 0)
				now = now.AddDays(daysUntilStart);

			// Moves to 22:00 on that Sunday. From Friday at 21:00 this gives 49 hours in
			// milliseconds.
			now = now.Date + new TimeSpan(22, 0, 0);
			long saleEnd = TimeUtilsMS.getTime(now);

			return saleEnd - TimeUtilsMS.Now;
		}

		public long getSameSaleInterval()
		{
			// 345600000 ms is 96 hours, or 4 days.
			return 345600000L;
		}

		public long getFixedEndTime()
		{
			return -1;
		}

		public void createPopUp(ChooseLevelScene scene, Sale saleInDelegate, CallbackVoid callback)
		{
			Sources.PopUps.SaleWithBoostersPopUp.SaleWithBoostersPopUp.showPopUp(scene, saleInDelegate, Sources.PopUps.SaleWithBoostersPopUp.SaleWithBoostersPopUp.SaleTypeState.Weekend, callback);
		}

		public long getPopUpInterval()
		{
			return TimeUtilsMS.hoursToMs(3);
		}

		public string getSaleButtonPrefabId()
		{
			return SaleId;
		}

		public string getSaleIconTitle()
		{
			return "Sale";
		}

		public string getOldPriceId()
		{
			return null;
		}

		public InAppProduct getProduct()
		{
			return ProductId.getInAppProduct(getPurchaseId());
		}

		public InAppPrice getPrice()
		{
			InAppProduct product = getProduct();
			if (product != null)
			{
				return product.price;
			}
			return null;
		}

		public InAppPrice getOldPrice()
		{
			InAppProduct product = getProduct();
			if (product != null)
			{
				decimal weekendPurchaseSave = SaleManager.getWeekendPurchaseSave(product);
				InAppPrice price = getPrice();
				if (price != null)
				{
					// The price is scaled by one plus the save fraction: 4.99 with a save of 0.5
					// gives 7.485.
					decimal amount = price.amount + (price.amount * weekendPurchaseSave);
					return new InAppPrice(amount, price.currency);
				}
			}
			return null;
		}

		public int getDiscount()
		{
			InAppPrice price = getPrice();
			InAppPrice oldPrice = getOldPrice();
			if (price != null && oldPrice != null)
			{
				// 100 minus price over old price as a percent: 4.99 / 7.485 is 0.6667, giving
				// 33.33, which rounds to 33.
				float discount = (float)(decimal.Subtract(new decimal(100), decimal.Multiply(decimal.Divide(price.amount, oldPrice.amount), new decimal(100))));
				return UnityEngine.Mathf.RoundToInt(discount);
			}
			return 0;
		}
    }
}
