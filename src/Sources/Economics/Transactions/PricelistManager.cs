/*
 * The price list: inner (coins) and payment products with their gifts. It comes with the server's
 * auth reply and is saved; until one has come, the list shipped in Resources "pricelist" is used,
 * and it also fills ids missing from the server's list.
 */
using UnityEngine;

namespace Sources.Economics.Transactions
{
    public class PricelistManager
    {
        public enum Type
        {
            Inner,
            Payment
        }

        private const string STORAGE_KEY = "pricelist";

        private static PricelistManager _instance;
        public static PricelistManager Instance
        {
            get { return _instance ??= new PricelistManager(); }
        }

        public static void relogin()
        {
            _instance = null;
        }

        private PurchasesFromBackend _pricelist;

        public PurchasesFromBackend pricelist
        {
            get
            {
                if (_pricelist == null)
                    init();
                return _pricelist;
            }
        }

        public void init()
        {
            string saved = KeyValue.readString(STORAGE_KEY, null);
            _pricelist = withDefaults(string.IsNullOrEmpty(saved) ? new PurchasesFromBackend() : JSONObject.read<PurchasesFromBackend>(new JSONObject(saved)));
        }

        public void saveNewPricelistFromBackend(PurchasesFromBackend newPricelist)
        {
            KeyValue.writeString(STORAGE_KEY, newPricelist.toJSON().ToString());
            _pricelist = withDefaults(newPricelist);
        }

        public int getPriceById(string id, Type type)
        {
            Purchase purchase = type == Type.Inner ? pricelist.getInnterPurchaseById(id) : pricelist.getPaymentPurchaseById(id);
            return purchase == null ? 0 : purchase.price;
        }

        private static PurchasesFromBackend withDefaults(PurchasesFromBackend list)
        {
            TextAsset asset = Resources.Load<TextAsset>(STORAGE_KEY);
            if (asset != null)
                list.addMissingElementsFrom(JSONObject.read<PurchasesFromBackend>(new JSONObject(asset.text)));
            return list;
        }
    }
}
