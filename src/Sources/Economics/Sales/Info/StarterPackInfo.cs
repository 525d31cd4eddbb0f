/*
 * Describes a starter pack sale for new accounts. It can start only within the first 3 days after
 * the account is created, and only for players who have not paid or whose highest check stays
 * below 6, on top of the shared SaleManager checks. It lasts 6 hours, reports a 3 day same-sale
 * interval, and shows a fixed 50 percent discount against a fixed old price id.
 */
using Sources.Economics.Transactions;
using Sources.PopUps.SaleWithBoostersPopUp;

namespace Sources.Economics.Sales.Info
{
    public class StarterPackInfo : ISaleInfo
    {
        public const string SaleId = "StarterPack";

        public string getSaleId()
        {
            return SaleId;
        }

        public string getSaleTitle()
        {
            return Translation._("Starter Pack");
        }

        public string getPurchaseId()
        {
            return "starter_pack_6";
        }

        public bool getStartCondition()
        {
            var hasPayed = PaymentsManager.Instance.hasMadeRealPayments();
            // The result of getHighestCheck(3) is compared against 6. Either condition, no real
            // payments or a check below 6, is enough for the pack to start.
            var highestCheck = PaymentsManager.Instance.getHighestCheck(3);
            var lessThanCheck = highestCheck < 6;

            // 259200 * 1000 ms is 3 days, and the result fits in an int. The comparison is strict,
            // so the window closes exactly 3 days after creation.
            var inTime = TimeUtilsMS.Now - Api.Instance.currentPlayer.created < (259200 * 1_000);

            var canStart = SaleManager.Instance.lastPurchaseTimeIsAppropriate() &&
                        SaleManager.Instance.lastSaleTimeIsAppropriate() &&
                        SaleManager.Instance.levelIsAppropriate();
            return canStart && inTime && (!hasPayed || lessThanCheck);
        }

        public long getDuration()
        {
            return TimeUtilsMS.hoursToMs(6);
        }

        public long getSameSaleInterval()
        {
            return 259200 * 1_000; //3 days
        }

        public long getFixedEndTime()
        {
            return -1;
        }

        public void createPopUp(ChooseLevelScene scene, Sale saleInDelegate, CallbackVoid callback)
        {
            SaleWithBoostersPopUp.showPopUp(scene, saleInDelegate, SaleWithBoostersPopUp.SaleTypeState.StarterPack, callback);
        }

        public long getPopUpInterval()
        {
            return TimeUtilsMS.hoursToMs(3);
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
            return "ac_sale_13";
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
        /// A fixed 50, not derived from getPrice and getOldPrice.
        /// </summary>
        public int getDiscount()
        {
            return 50;
        }
    }
}
