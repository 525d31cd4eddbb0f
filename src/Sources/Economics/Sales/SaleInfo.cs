/*
 * Describes one sale offer and derives its prices from in-app product data. getPrice looks up the
 * product by purchaseId. For the two special sale ids, getOldPrice raises that price by the
 * weekend savings rate; for other sales it looks up a separate old-price id. getDiscount
 * recomputes the percentage from both prices for the special ids and stores it in discount;
 * otherwise it returns the stored value.
 */
using System.Collections.Generic;
using Sources.Economics.Boosters;
using Sources.Economics.Transactions;
using UnityEngine;

namespace Sources.Economics.Sales
{
    public delegate void CreatePopUpDelegate(ChooseLevelScene scene, Sale saleInDelegate);
    public class SaleInfo
    {
        public string id;
        public Mode mode;
        public string purchaseId;
        public List<Booster> boosters;
        public int boosterQuantity;
        public int coinsQuantity;
        public long unlimitedLivesMs;
        public string title;
        public int discount;
        public string oldPriceId;
        public string saleButtonPrefabId;
        public CreatePopUpDelegate createPopUp;
        public long lastSameSaleInterval;
        public BooleanResultDelegate startCondition;
        public long duration;
        public long fixedEndTime = -1;
        public long popUpInterval = 10800;

        public enum Mode
        {
            Coins,
            Coins3Boosters
        }

        public InAppProduct getProduct()
        {
            InAppProduct inAppProduct = ProductId.getInAppProduct(purchaseId);

            return inAppProduct;
        }

        public InAppPrice getPrice()
        {
            InAppProduct product = getProduct();
            // Null when the product is unknown, which leaves getOldPrice and getDiscount without a
            // computed price.
            InAppPrice price = product != null ? product.price : null;

            return price;
        }

        public InAppPrice getOldPrice()
        {
            InAppPrice oldPrice = null;

            if (id == "WeekendSale" || id == "Halloween")
            {
                InAppProduct product = getProduct();
                if (product != null)
                {
                    decimal savingsRate = SaleManager.getWeekendPurchaseSave(product);
                    InAppPrice newPrice = getPrice();
                    if (newPrice != null)
                    {
                        // The old price is the new price plus its savings share: an amount of 3
                        // with a rate of 0.5 gives 4.5.
                        decimal oldPriceAmount = newPrice.amount + newPrice.amount * savingsRate;
                        oldPrice = new InAppPrice(oldPriceAmount, newPrice.currency);
                    }
                }
            }
            else
            {
                // Other sales have an old price only when oldPriceId is set; otherwise null is
                // returned.
                if (oldPriceId != null)
                {
                    oldPrice = ProductId.priceById(oldPriceId);
                }
            }

            return oldPrice;
        }

        public int getDiscount()
        {
            if (id == "WeekendSale" || id == "Halloween")
            {
                InAppPrice newPrice = getPrice();
                InAppPrice oldPrice = getOldPrice();
                if (newPrice != null && oldPrice != null)
                {
                    // With a new price of 3 and an old price of 4.5: 100 - 66.67 = 33.33, which
                    // rounds to 33.
                    float value = (float)((decimal)100 - (newPrice.amount / (oldPrice.amount) * (decimal)100));
                    // Overwrites the configured discount, so a later call that finds no prices
                    // returns this value.
                    discount = Mathf.RoundToInt(value);
                }
            }
            return discount;
        }
    }
}
