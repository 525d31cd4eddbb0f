// Stand-in for Unity IAP (UnityEngine.Purchasing), written for this project's callers (PaymentProvider.cs,
// MireRaNative.cs, IsPackageInstalled.cs, Statistics2.cs): a billing stand-in with no store behind it.
// It initializes at once and lists the configured products that its catalogue holds (store-catalogue.json beside
// it, read when the store initializes: each product's price and currency as the store shows them); every purchase
// ends unpaid in OnPurchaseFailed, unless test code gives StandInBilling.ReceiptFromTests, the store that answers a
// purchase with its receipt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum AppStore { NotSpecified, AmazonAppStore }
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public static class StandInBilling
    {
        // Empty here: no store pays. Only test code fills it: given the product and the payload, the store's receipt
        // ({"Store", "TransactionID", "Payload"}) of a paid purchase, which then reaches ProcessPurchase.
        public static Func<Product, string, string> ReceiptFromTests;
        // Purchases handed to ProcessPurchase that answered Pending and are not confirmed yet.
        public static readonly List<Product> Pending = new List<Product>();
    }

    public class StandardPurchasingModule
    {
        /// <summary>
        /// Fixed to NotSpecified here; Unity's module reports the store that the build targets.
        /// </summary>
        public AppStore appStore => AppStore.NotSpecified;

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public class ConfigurationBuilder
    {
        class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public string publicKey;

            public void SetPublicKey(string key)
            {
                publicKey = key;
            }
        }

        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }

        public T Configure<T>()
        {
            // Any T but IGooglePlayConfiguration fails this cast with InvalidCastException;
            // Unity's builder returns the configuration that the module registered for T.
            return (T)(object)googlePlay;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }

        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    // The price and currency that the store's catalogue gives the product.
    public class ProductMetadata
    {
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }

        internal ProductMetadata(JsonElement entry)
        {
            localizedPrice = entry.GetProperty("price").GetDecimal();
            isoCurrencyCode = entry.GetProperty("currency").GetString();
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase => true;
        public bool hasReceipt => receipt != null;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        readonly Product[] all;

        internal ProductCollection(IEnumerable<Product> products)
        {
            all = products.ToArray();
        }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public static class UnityPurchasing
    {
        class Controller : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }

            public Controller(IStoreListener listener, ConfigurationBuilder builder)
            {
                this.listener = listener;
                using JsonDocument catalogue = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "store-catalogue.json")));
                var listed = new List<Product>();
                // Products missing from store-catalogue.json are left out, so WithID gives null
                // for them; Unity IAP keeps them in the collection with availableToPurchase false.
                foreach (ProductDefinition d in builder.products)
                    if (catalogue.RootElement.TryGetProperty(d.storeSpecificId, out JsonElement entry))
                        listed.Add(new Product(d, new ProductMetadata(entry)));
                products = new ProductCollection(listed);
            }

            public void InitiatePurchase(Product product, string payload)
            {
                // Listener callbacks run before InitiatePurchase returns, whereas Unity IAP
                // delivers them later.
                string receipt = StandInBilling.ReceiptFromTests?.Invoke(product, payload);
                if (receipt == null)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = receipt;
                product.transactionID = JsonDocument.Parse(receipt).RootElement.GetProperty("TransactionID").GetString();
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                    StandInBilling.Pending.Add(product);
            }

            public void ConfirmPendingPurchase(Product product)
            {
                StandInBilling.Pending.Remove(product);
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Runs at once: OnInitialized is called before Initialize returns, and a missing or
            // malformed catalogue throws instead of reaching OnInitializeFailed, as a failed Unity
            // IAP initialization would.
            var controller = new Controller(listener, builder);
            listener.OnInitialized(controller, controller);
        }
    }
}
