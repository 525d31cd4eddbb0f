/*
 * Runs in-app purchases of consumable products through Unity IAP as a lazily created singleton.
 * Callers call configure, then addProduct, then init, which registers each store id with the
 * store; OnInitialized then copies the store's products and prices onto the app's InAppProduct
 * objects. buyProduct stores the caller's TransactionCallbacks under the product id in
 * pending_products and starts a store purchase. ProcessPurchase and OnPurchaseFailed find the
 * product by store id and hand the result to those callbacks once. A purchase with no waiting
 * buyer is marked pending, and each purchase stays pending in the store until confirmPayment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class PaymentProvider : IStoreListener
{
    public delegate void CallbackPending(InAppProduct product);
    public delegate void CallbackPurchase(PurchaseResult result);

    public class Params
    {
        public string storePrefix = string.Empty;
        public string googlePlayPublicKey = string.Empty;
    }

    public class PurchaseResult
    {
        public bool success;
        public bool canBeTroubleshooted;

        public string transactionId;
        public INativeProduct storeProduct;
    }

    /// <summary>
    /// Each hook fires at most once: the start and finish hooks are cleared after use, and the
    /// final callback is taken out before it runs, so a second notifyFinalCallback only logs an
    /// exception.
    /// </summary>
    public class TransactionCallbacks
    {
        public CallbackVoid onBeforeStoreTransactionStarted;
        public CallbackVoid onAfterStoreTransactionFinished;
        public CallbackPurchase finalCallback;

        public void notifyStoreTransactionStarted()
        {
            if (onBeforeStoreTransactionStarted != null)
            {
                onBeforeStoreTransactionStarted();
                onBeforeStoreTransactionStarted = null;
            }
        }

        void notifyStoreTransactionFinished()
        {
            if (onAfterStoreTransactionFinished != null)
            {
                onAfterStoreTransactionFinished();
                onAfterStoreTransactionFinished = null;
            }
        }

        public void notifyFinalCallback(PurchaseResult result)
        {
            notifyStoreTransactionFinished();

            if (finalCallback != null)
            {
                // The field is cleared before the call, so a re-entrant notify from inside the
                // callback is logged instead of running the callback twice.
                var callback = finalCallback;
                finalCallback = null;

                callback(result);
            }
            else
            {
                Debug.LogException(new System.Exception("Payments. Calling final callback more than once"));
            }
        }
    }

    static PaymentProvider _instance = null;

    IStoreController _store;
    IExtensionProvider _extensions;


    Params _params;
    CallbackPending _pendingCallback;
    CallbackVoid initCallback;
    /// <summary>
    /// Set by init and cleared by both store callbacks; while it is true, further init calls are
    /// refused.
    /// </summary>
    bool initInProcess;

    /// <summary>
    /// Keyed by application product id; an entry means a buyer is waiting for that product's
    /// result.
    /// </summary>
    readonly Dictionary<string, TransactionCallbacks> pending_products = new Dictionary<string, TransactionCallbacks>();
    /// <summary>
    /// products is keyed by application id and store_products by store id (storePrefix plus id);
    /// both hold the same objects.
    /// </summary>
    readonly Dictionary<string, InAppProduct> products = new Dictionary<string, InAppProduct>();
    readonly Dictionary<string, InAppProduct> store_products = new Dictionary<string, InAppProduct>();

    public static PaymentProvider Instance
    {
        get
        {
            if (_instance == null)
                _instance = new PaymentProvider();

            return _instance;
        }
    }

    /// <summary>
    /// Must follow configure and addProduct, because it reads _params and registers only the
    /// products added so far. Every product is registered as Consumable.
    /// </summary>
    public void init()
    {
        if (initInProcess)
            return;

        initInProcess = true;

        var module = StandardPurchasingModule.Instance();
        Debug.Log($"[Purchasing] init store {module.appStore}");

        var builder = ConfigurationBuilder.Instance(module);

        foreach (var product in store_products.Keys)
            builder.AddProduct(product, ProductType.Consumable);

        builder.Configure<IGooglePlayConfiguration>()
            .SetPublicKey(_params.googlePlayPublicKey);

        UnityPurchasing.Initialize(this, builder);
    }

    public bool isBackendValidation()
    {
        return false;
    }

    /// <summary>
    /// Some failures return synchronously: an unsupported store, an unknown or unavailable product,
    /// and a product that already has a waiting purchase. The first two are marked
    /// troubleshootable. A product bought earlier but not yet confirmed is delivered at once
    /// through onProductPurchased instead of opening a new store purchase.
    /// </summary>
    public void buyProduct(InAppProduct product, string payment_id, CallbackPurchase callback, TransactionCallbacks purchaseEvents = null)
    {
        if (purchaseEvents == null)
            purchaseEvents = new TransactionCallbacks();

        purchaseEvents.finalCallback = callback;

        if (!isSupported)
        {
            callback(new PurchaseResult()
            {
                success = false,
                canBeTroubleshooted = true
            });
            return;
        }

        var store_product = getUnderlyingProduct(product.nativeProduct);

        if (store_product == null || store_product.availableToPurchase == false)
        {
            callback(new PurchaseResult()
            {
                success = false,
                canBeTroubleshooted = true
            });
            return;
        }

        if (pending_products.ContainsKey(product.id))
        {
            PurchaseResult pending_result = new PurchaseResult();

            pending_result.success = false;
            Debug.LogException(new System.Exception("Purchase is in pending state " + product.id));
            callback(pending_result);
            return;
        }

        // Registered before either path runs, so that onProductPurchased or OnPurchaseFailed can
        // find the waiting callbacks.
        pending_products[product.id] = purchaseEvents;

        // If product is pending, don't start a new purchase, just finish the current one
        if (product.isPending)
        {
            onProductPurchased(product.nativeProduct);
            return;
        }

        startPurchase(store_product, payment_id, purchaseEvents);
    }

    public bool isSupported
    {
        get
        {
            return _store != null && _extensions != null;
        }
    }

    /// <summary>
    /// Each registered store product gets a native wrapper even when the store returned no product
    /// for it (p is null); the price is set only when it did.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        initInProcess = false;

        _store = controller;
        _extensions = extensions;

        foreach (KeyValuePair<string, InAppProduct> item in store_products)
        {
            var product = item.Value;
            Product p = _store.products.WithID(item.Key);

            product.nativeProduct = new UnityNativeProduct(p);

            if (p != null)
            {
                InAppPrice price = new InAppPrice(p.metadata.localizedPrice, p.metadata.isoCurrencyCode);
                product.price = price;
            }
        }

        callInitCallback();
    }

    /// <summary>
    /// PurchasingUnavailable is not logged. On any failure the init callback still runs and reports
    /// whatever isSupported gives.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        initInProcess = false;

        if (error != InitializationFailureReason.PurchasingUnavailable)
        {
            Debug.LogException(new System.Exception("[Purchasing] Can't inialize store=" + error));
        }

        callInitCallback();
    }

    /// <summary>
    /// Returns false when no buyer is waiting for the product, which tells onProductPurchased to
    /// treat the purchase as pending.
    /// </summary>
    bool callPaymentCallback(InAppProduct product, PurchaseResult result)
    {
        if (pending_products.ContainsKey(product.id))
        {
            var client_callbacks = pending_products[product.id];
            pending_products.Remove(product.id);

            client_callbacks.notifyFinalCallback(result);
            return true;
        }

        return false;
    }

    Product getUnderlyingProduct(INativeProduct p)
    {
        return (p?.getUnderlyingProduct() as Product);
    }

    /// <summary>
    /// Only products with a receipt are confirmed to the store. The app-side pending flag is
    /// cleared either way.
    /// </summary>
    public void confirmPayment(INativeProduct i_store_product)
    {
        var store_product = getUnderlyingProduct(i_store_product);

        if (store_product.hasReceipt)
            _store.ConfirmPendingPurchase(store_product);

        var product = getApplicationProduct(store_product);
        if (product != null)
            product.isPending = false;
    }

    [System.Obsolete("Use native product instead")]
    public void confirmPayment(Product store_product)
    {
        confirmPayment(new UnityNativeProduct(store_product));
    }

    /// <summary>
    /// Always answers Pending to the store, so the store keeps the transaction until
    /// confirmPayment. If a buyer is waiting, the result goes to that buyer. Otherwise a purchase
    /// with a receipt is marked pending and reported through _pendingCallback, if one is set.
    /// </summary>
    PurchaseProcessingResult onProductPurchased(INativeProduct i_store_product)
    {
        var store_product = getUnderlyingProduct(i_store_product);

        // Find product by unique product id
        var product = getApplicationProduct(store_product);
        if (product != null)
        {
            PurchaseResult result = new PurchaseResult();

            result.success = true;
            string transactionId = getTransactionId(i_store_product);

            result.transactionId = transactionId;
            result.storeProduct = i_store_product; 

            if (!callPaymentCallback(product, result) && store_product.hasReceipt)
            {
                product.nativeProduct = new UnityNativeProduct(store_product);
                product.isPending = true;

                if (_pendingCallback != null)
                    _pendingCallback(product);
            }
        }

        return PurchaseProcessingResult.Pending;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        var store_product = e.purchasedProduct;

        return onProductPurchased(new UnityNativeProduct(store_product));
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        var product = getApplicationProduct(item);
        if (product != null)
        {
            PurchaseResult result = new PurchaseResult();
            result.success = false;

            callPaymentCallback(product, result);
        }
    }

    void startPurchase(Product product, string payload, TransactionCallbacks purchaseEvents)
    {
        purchaseEvents.notifyStoreTransactionStarted();
        _store.InitiatePurchase(product, payload);
    }

    /// <summary>
    /// On the Amazon store the id is amazon:: followed by the raw receipt. Elsewhere it is
    /// google2:: followed by the signature, ::, and the JSON data from InAppGooglePlayInfo, or null
    /// if that lookup gives nothing.
    /// </summary>
    public string getTransactionId(INativeProduct i_purchased_product)
    {
        var product = getUnderlyingProduct(i_purchased_product);

        if (IsPackageInstalled.CurrentGameStore == GameStore.Amazon)
        {
            string transactionData = product.receipt;

            var productPurchase = transactionData;
            return "amazon::" + productPurchase;
        }

        var info = InAppGooglePlayInfo.getInfo(product);
        if (info != null)
        {
            return "google2::" + info.signature + "::" + info.jsonData;
        }

        return null;
    }

    public void configure(Params args)
    {
        _params = args;
    }

    /// <summary>
    /// Uses Dictionary.Add, so adding the same id or store id twice throws. The store id is
    /// storePrefix plus id: prefix com.game. and id gems give com.game.gems.
    /// </summary>
    public void addProduct(string id, InAppProduct product)
    {
        if (id == null)
            return;

        product.id = id;
        product.storeId = _params.storePrefix + id;

        products.Add(id, product);
        store_products.Add(product.storeId, product);
    }

    public InAppProduct getProduct(string id)
    {
        if (id == null)
            return null;

        InAppProduct product = null;
        products.TryGetValue(id, out product);

        return product;
    }

    /// <summary>
    /// Reports the products that are already pending right away, so purchases recorded before the
    /// callback was set still reach it.
    /// </summary>
    public void setPendingCallback(CallbackPending pending)
    {
        _pendingCallback = pending;

        foreach (var product in pendingProducts)
            _pendingCallback(product);
    }

    /// <summary>
    /// While an init is already running, the call is refused with false. Otherwise the callback
    /// runs once the store answers and reports isSupported.
    /// </summary>
    public void init(CallbackSuccess callback)
    {
        if (initInProcess)
        {
            callback(false);
            return;
        }

        initCallback = () => { bool result = isSupported; Debug.Log("[PaymentProvider] repeated init result=" + result); callback(result); };
        init();
    }

    void callInitCallback()
    {
        if (initCallback != null)
        {
            var callback = initCallback;
            initCallback = null;

            callback();
        }
    }

    /// <summary>
    /// Looks products up by store-specific id, which matches the storeId keys built in addProduct.
    /// An unknown product logs an error and gives null.
    /// </summary>
    InAppProduct getApplicationProduct(Product item)
    {
        if (store_products.ContainsKey(item.definition.storeSpecificId))
            return store_products[item.definition.storeSpecificId];

        Debug.LogError("Product not found =" + item.definition.id);
        return null;
    }

    /// <summary>
    /// Built fresh on each read from the products flagged isPending.
    /// </summary>
    public List<InAppProduct> pendingProducts
    {
        get
        {
            var list = new List<InAppProduct>();

            foreach (var product in products.Values)
            {
                if (product.isPending)
                    list.Add(product);
            }

            return list;
        }
    }
}
