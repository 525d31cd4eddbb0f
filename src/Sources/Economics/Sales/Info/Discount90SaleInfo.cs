/*
 * Describes a fixed sale of one product, shown with a coins popup and presented at a 90 percent
 * discount. It is offered only to players who have made no real payment and whose account is more
 * than 10 days old, on top of the shared SaleManager checks. It lasts one hour and reports a popup
 * interval of 45 minutes.
 */
using Sources.Economics.Transactions;
using Sources.PopUps.SaleWithCoinsPopUp;

namespace Sources.Economics.Sales.Info
{
    public class Discount90SaleInfo : ISaleInfo
    {
        public const string SaleId = "Discount90";

        public string getSaleId()
        {
            return SaleId;
        }

        public string getSaleTitle()
        {
            return Translation._("Special Offer");
        }

        public string getPurchaseId()
        {
            return "promo_sale";
        }

        public bool getStartCondition()
        {
            var hasPayed = PaymentsManager.Instance.hasMadeRealPayments();
            // 10 days in milliseconds is 10 * 1000 * 3600 * 24 = 864,000,000, which fits in an
            // int. The comparison is strict, so an account exactly 10 days old does not qualify.
            var playerDays = TimeUtilsMS.Now - Api.Instance.currentPlayer.created > (10 * 1_000 * 3600 * 24);
            var canStart = SaleManager.Instance.lastPurchaseTimeIsAppropriate() &&
                        SaleManager.Instance.lastSaleTimeIsAppropriate() &&
                        SaleManager.Instance.levelIsAppropriate();

            return canStart && playerDays && !hasPayed;
        }

        public long getDuration()
        {
            // 3600000 ms is 1 hour.
            return 3600000L;
        }

        public long getSameSaleInterval()
        {
            return 0;
        }

        public long getFixedEndTime()
        {
            return -1;
        }

        public void createPopUp(ChooseLevelScene scene, Sale saleInDelegate, CallbackVoid callback)
        {
            SaleWithCoinsPopUp.showPopUp(scene, saleInDelegate, callback);
        }

        public long getPopUpInterval()
        {
            // 45 * 60000 = 2,700,000 ms, which is 45 minutes.
            return 45 * 60_000;
        }

        public string getSaleButtonPrefabId()
        {
            return "SpecialSale";
        }

        public string getSaleIconTitle()
        {
            return getSaleTitle();
        }

        public string getOldPriceId()
        {
            return "coins_110";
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

        public InAppPrice getOldPrice()
        {
            if (getOldPriceId() != null)
            {
                return ProductId.priceById(getOldPriceId());
            }

            return null;
        }

        /// <summary>
        /// A fixed value, not computed from getPrice and getOldPrice.
        /// </summary>
        public int getDiscount()
        {
            return 90;
        }
    }
}
