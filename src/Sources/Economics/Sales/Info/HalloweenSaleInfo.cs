/*
 * Describes a seasonal sale limited to a fixed window of local time and to players whose next
 * level is 12 or more; its product is the weekend sale purchase found at construction. The
 * duration runs from now to a fixed end moment. The old price and the discount are derived from
 * the product price and SaleManager's weekend save ratio, and a repeat needs at least 2 hours
 * since this sale last ended.
 */
using System;
using Sources.Economics.Transactions;
using Sources.PopUps.SaleWithBoostersPopUp;
using UnityEngine;

namespace Sources.Economics.Sales.Info
{
    public class HalloweenSaleInfo : ISaleInfo
    {
        public const string SaleId = "Halloween";

        /// <summary>
        /// Weekend sale id found at construction; it stays null when getWeekendSale returns null.
        /// </summary>
        private readonly string purchaseId;

        public HalloweenSaleInfo()
        {
            var purchase = PaymentsManager.Instance.getWeekendSale();

            if (purchase != null)
            {
                purchaseId = purchase.id;
            }
        }

        public string getSaleId()
        {
            return SaleId;
        }

        public string getSaleTitle()
        {
            return Translation._("Halloween Sale");
        }

        public string getPurchaseId()
        {
            return purchaseId;
        }

        public bool getStartCondition()
        {
            // Players whose next level is below 12 never get the sale, and the date checks are
            // skipped for them.
            if (LevelManager.Instance.playerNextLevel < 12)
            {
                return false;
            }

            // The current DateTime.Now and both window bounds go through the same getTime
            // conversion, so the window is tested in device local time.
            var dt = DateTime.Now;
            var localTime = TimeUtilsMS.getTime(dt);
            var startTime = new DateTime(2018, 10, 26, 3, 0, 0);
            var startTimeMS = TimeUtilsMS.getTime(startTime);

            var endTime = new DateTime(2018, 11, 1, 23, 50, 0);
            var endTimeMS = TimeUtilsMS.getTime(endTime);

            var withinDateLimit = localTime >= startTimeMS && localTime <= endTimeMS;

            var afterTime = SaleManager.Instance.timeOfTheLastSaleEnd(getSaleId());
            bool afterPause;
            // A value of 0 means no end is recorded for this sale, so no pause is needed;
            // otherwise at least 2 hours must have passed. For example, an end 90 minutes ago is
            // under 2 hours, so the sale cannot start.
            if (afterTime == 0)
            {
                afterPause = true;
            }
            else
            {
                var timeFromLastSale = TimeUtilsMS.Now - afterTime;
                var timeInHours = SaleManager.Instance.millisecondsToHours(timeFromLastSale);
                afterPause = timeInHours >= 2;
            }

            return afterPause && withinDateLimit;
        }

        /// <summary>
        /// Milliseconds from now until a fixed end moment, recomputed on each call, so the value
        /// shrinks as that moment nears.
        /// </summary>
        public long getDuration()
        {
            var dt = DateTime.Now;
            var localTime = TimeUtilsMS.getTime(dt);
            var endTime = new DateTime(2018, 11, 2, 23, 30, 0, 0);
            var endTimeMs = TimeUtilsMS.getTime(endTime);
            var durationMs = endTimeMs - localTime;

            return durationMs;
        }

        public long getSameSaleInterval()
        {
            return TimeUtilsMS.daysToMs(30);
        }

        public long getFixedEndTime()
        {
            return -1;
        }

        public void createPopUp(ChooseLevelScene scene, Sale saleInDelegate, CallbackVoid callback)
        {
            SaleWithBoostersPopUp.showPopUp(scene, saleInDelegate, SaleWithBoostersPopUp.SaleTypeState.Halloween, callback);
        }

        public long getPopUpInterval()
        {
            return TimeUtilsMS.hoursToMs(3);
        }

        public string getSaleButtonPrefabId()
        {
            return "HalloweenSale";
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
            var product = getProduct();

            if (product != null)
            {
                return product.price;
            }

            return null;
        }

        /// <summary>
        /// Adds the save ratio back on top of the sale price, in the same currency. For example, a
        /// price of 2.0 with save 0.5 gives 2.0 + 1.0 = 3.0 as the old price.
        /// </summary>
        public InAppPrice getOldPrice()
        {
            var currentProduct = getProduct();

            if (currentProduct != null)
            {
                var save = SaleManager.getWeekendPurchaseSave(currentProduct);
                var price = getPrice();
                if (price != null)
                {
                    var amountWithoutDiscount = price.amount + (price.amount * save);
                    return new InAppPrice(amountWithoutDiscount, price.currency);
                }
            }

            return null;
        }

        /// <summary>
        /// Percent off the old price, rounded. For example, 2.0 against 3.0 gives 100 - 66.67 =
        /// 33.33, which rounds to 33. Returns 0 when either price is missing.
        /// </summary>
        public int getDiscount()
        {
            var price = getPrice();
            var oldPrice = getOldPrice();
            if (price != null && oldPrice != null)
            {
                var discount = (float) (100 - (price.amount / oldPrice.amount * 100));
                return Mathf.RoundToInt(discount);
            }

            return 0;
        }
    }
}
