/*
 * Describes an automatic sale whose product depends on the player's payment history. The number of
 * past payments, taken once at construction, picks a bracket; within that bracket, the time since
 * the last purchase picks between an average-check product and a higher-check product. The
 * duration is drawn at random, with odds that also depend on the bracket. The old price and the
 * discount come from the check info of the chosen product, and the start condition uses only the
 * shared SaleManager checks.
 */
using Sources.Economics.Transactions;
using Sources.PopUps.SaleWithBoostersPopUp;
using UnityEngine;

namespace Sources.Economics.Sales.Info
{
    public class AutomaticPlannedSaleInfo : ISaleInfo
    {
        public const string SaleId = "AutomaticPlannedSale";

        /// <summary>
        /// Size of the payment history when the object is built; later payments do not change this
        /// copy.
        /// </summary>
        private readonly int numberOfPurchases;
        /// <summary>
        /// Product id picked by getCheck at construction; it stays null when getCheck finds no
        /// purchase.
        /// </summary>
        private readonly string purchaseId;

        public AutomaticPlannedSaleInfo()
        {
            var p = Api.Instance.currentPlayer;
            numberOfPurchases = p.paymentHistory.Count;
            var check = getCheck();
            if (check != null)
            {
                purchaseId = check.id;
            }
        }

        public string getSaleId()
        {
            return SaleId;
        }

        public string getSaleTitle()
        {
            return Translation._("Limited offer");
        }

        public string getPurchaseId()
        {
            return purchaseId;
        }

        /// <summary>
        /// Picks the product. With 0–2 payments the threshold is 60 hours, with 3–9 it is 96 hours,
        /// and with more it is 336 hours. If more time than the threshold has passed since the last
        /// purchase, the average-check product is chosen; otherwise the higher-check one is. For
        /// example, 5 payments and 100 hours since the last purchase gives 100 &gt; 96, so the
        /// average-check product is picked.
        /// </summary>
        private Purchase getCheck()
        {
            Purchase check;
            var sinceLastPurchase = SaleManager.Instance.sinceLastPurchaseMs();

            if (0 <= numberOfPurchases && numberOfPurchases <= 2)
            {
                if (sinceLastPurchase > TimeUtilsMS.hoursToMs(60))
                {
                    check = PaymentsManager.Instance.getAverageCheckPurchase(ProductId.averageCheckIds, ProductId.checkInfos);
                }
                else
                {
                    check = PaymentsManager.Instance.getHigherCheckPurchase(ProductId.higherCheckIds, ProductId.checkInfos);
                }
            }
            else if (3 <= numberOfPurchases && numberOfPurchases <= 9)
            {
                if (sinceLastPurchase > TimeUtilsMS.hoursToMs(96))
                {
                    check = PaymentsManager.Instance.getAverageCheckPurchase(ProductId.averageCheckIds, ProductId.checkInfos);
                }
                else
                {
                    check = PaymentsManager.Instance.getHigherCheckPurchase(ProductId.higherCheckIds, ProductId.checkInfos);
                }
            }
            else
            {
                if (sinceLastPurchase > TimeUtilsMS.hoursToMs(336))
                {
                    check = PaymentsManager.Instance.getAverageCheckPurchase(ProductId.averageCheckIds, ProductId.checkInfos);
                }
                else
                {
                    check = PaymentsManager.Instance.getHigherCheckPurchase(ProductId.higherCheckIds, ProductId.checkInfos);
                }
            }

            return check;
        }

        public bool getStartCondition()
        {
            var canStart = SaleManager.Instance.lastPurchaseTimeIsAppropriate() &&
                           SaleManager.Instance.lastSaleTimeIsAppropriate() &&
                           SaleManager.Instance.levelIsAppropriate();
            return canStart;
        }

        /// <summary>
        /// Draws a duration from the bracket. With 0 payments it is 1 hour. With 1–2 payments it is
        /// 1 hour for a draw up to 0.7, otherwise 3 hours. With 3–9 payments it is 1 hour up to
        /// 0.6, 3 hours up to 0.9, otherwise 6 hours. With 10 or more payments it is 1 hour up to
        /// 0.5, 3 hours up to 0.75, otherwise 6 hours. Each call draws again; for example, 4
        /// payments and a draw of 0.8 give 3 hours.
        /// </summary>
        public long getDuration()
        {
            long duration = 0;
            if (numberOfPurchases == 0)
            {
                duration = TimeUtilsMS.hoursToMs(1);
            }
            else if (1 <= numberOfPurchases && numberOfPurchases <= 2)
            {
                if (Random.Range(0f, 1f) <= 0.7f)
                {
                    duration = TimeUtilsMS.hoursToMs(1);
                }
                else
                {
                    duration = TimeUtilsMS.hoursToMs(3);
                }
            }
            else if (3 <= numberOfPurchases && numberOfPurchases <= 9)
            {
                var chance = Random.Range(0f, 1f);

                if (chance <= 0.6f)
                {
                    duration = TimeUtilsMS.hoursToMs(1);
                }
                else if (chance <= 0.9f)
                {
                    duration = TimeUtilsMS.hoursToMs(3);
                }
                else
                {
                    duration = TimeUtilsMS.hoursToMs(6);
                }
            }
            else
            {
                var chance = Random.Range(0f, 1f);
                
                if (chance <= 0.5f)
                {
                    duration = TimeUtilsMS.hoursToMs(1);
                }
                else if (chance <= 0.75f)
                {
                    duration = TimeUtilsMS.hoursToMs(3);
                }
                else
                {
                    duration = TimeUtilsMS.hoursToMs(6);
                }
            }

            return duration;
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

        /// <summary>
        /// Calls getCheck again instead of using purchaseId, so the check info is looked up for the
        /// product picked at this moment. Returns null when no product or no check info is found.
        /// </summary>
        public string getOldPriceId()
        {
            var check = getCheck();
            if (check != null)
            {
                var purchaseInfo = ProductId.checkInfoById(check.id);
                if (purchaseInfo != null)
                {
                    return purchaseInfo.oldPriceId;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses purchaseId fixed at construction; a null id is passed on to
        /// ProductId.getInAppProduct unchanged.
        /// </summary>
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
        /// Null when no old price id is found; otherwise the price registered under that id.
        /// </summary>
        public InAppPrice getOldPrice()
        {
            if (getOldPriceId() != null)
            {
                return ProductId.priceById(getOldPriceId());
            }

            return null;
        }

        /// <summary>
        /// Discount percent taken from the check info of the product that getCheck picks now; 0
        /// when no product or check info is found.
        /// </summary>
        public int getDiscount()
        {
            var check = getCheck();
            if (check != null)
            {
                var purchaseInfo = ProductId.checkInfoById(check.id);
                if (purchaseInfo != null)
                {
                    return purchaseInfo.discount;
                }
            }

            return 0;
        }
    }
}
