/*
 * Defines a delegate that returns sale info, and the interface a sale description implements. It
 * covers ids and titles, timing values as longs, the store product and its prices, the discount,
 * and a method that builds the sale pop-up and reports completion through a callback.
 */
namespace Sources.Economics.Sales
{
    public delegate Info.ISaleInfo SaleInfoResultDelegate();
}

namespace Sources.Economics.Sales.Info
{
    public interface ISaleInfo
    {
        string getSaleId();
        string getSaleTitle();

        string getPurchaseId();

        bool getStartCondition();
        long getDuration();
        long getSameSaleInterval();
        long getFixedEndTime();
        void createPopUp(ChooseLevelScene scene, Sale saleInDelegate, CallbackVoid callback);

        long getPopUpInterval();

        string getSaleButtonPrefabId();
        string getSaleIconTitle();

        string getOldPriceId();

        InAppProduct getProduct();
        InAppPrice getPrice();
        InAppPrice getOldPrice();

        int getDiscount();
    }
}
