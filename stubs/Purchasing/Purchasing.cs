// Stand-in for Unity IAP (UnityEngine.Purchasing; not rebuilt): a store with no prices of its own where every purchase fails as unpaid unless a test approves it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SdkStandIn;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    // Store-specific product ids: { id, storeName } pairs.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

        public void Add(string id, string store)
        {
            idByStore[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return idByStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            /// <summary>
            /// Empty here, so the key is dropped, unlike Unity IAP, where it sets the Google Play
            /// key used to validate purchases.
            /// </summary>
            public void SetPublicKey(string key)
            {
            }
        }

        readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public T Configure<T>()
        {
            // Any T gets this one Google Play configuration, so asking for another configuration
            // type throws InvalidCastException, unlike Unity IAP, which returns the configuration
            // registered for that type.
            return (T)(object)googlePlay;
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The store IDs are dropped, so every store sees the plain id, unlike Unity IAP, which
            // uses them as each store's own product id.
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    // The store's own data on a product: none here, so the game shows its item master's price.
    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; } = new ProductMetadata();
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(product => product.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public static class UnityPurchasing
    {
        // The listener's OnInitialized follows on the next frame, with the products it was given.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (StandInStore.TakeFailInitialize())
            {
                SdkCalls.Print("[IAP] initialize failed");
                SdkCalls.NextFrame(() => listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable));
                return;
            }
            // With no definitions this still initialises, with zero products, unlike Unity IAP,
            // which reports a failure when none of its products is available.
            var products = builder.definitions.Select(definition => new Product(definition)).ToArray();
            var controller = new StandInStore(listener, new ProductCollection(products));
            SdkCalls.Print("[IAP] initialize " + products.Length + " products");
            SdkCalls.NextFrame(() => listener.OnInitialized(controller, controller));
        }
    }

    // Stand-in only (not Unity API): the store behind the controller. A purchase fails as unpaid on the next frame,
    // unless ApproveNextPurchase() was called: then the listener's ProcessPurchase gets it with a receipt issued here.
    public class StandInStore : IStoreController, IExtensionProvider
    {
        static bool approveNext;
        static int issuedCount;
        static readonly HashSet<string> issuedReceipts = new HashSet<string>();

        readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        static StandInStore()
        {
            EngineLoop.OnReset += () => approveNext = failInitialize = false;
        }

        static bool failInitialize;

        // Stand-in only: the next initialisation fails (the store is unavailable), as a device without billing answers.
        public static void FailNextInitialize()
        {
            failInitialize = true;
        }

        internal static bool TakeFailInitialize()
        {
            var fail = failInitialize;
            failInitialize = false;
            return fail;
        }

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        // Stand-in only: the next InitiatePurchase succeeds as paid.
        public static void ApproveNextPurchase()
        {
            approveNext = true;
        }

        internal static bool IsIssued(string receipt)
        {
            return receipt != null && issuedReceipts.Contains(receipt);
        }

        public void InitiatePurchase(string productId)
        {
            var approved = approveNext;
            approveNext = false;
            var product = products.WithID(productId);
            SdkCalls.Print("[IAP] purchase " + productId + (product == null ? " unknown" : approved ? " approved" : " unpaid"));
            if (product == null)
            {
                var unknown = new Product(new ProductDefinition(productId, ProductType.Consumable));
                SdkCalls.NextFrame(() => listener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (!approved)
            {
                SdkCalls.NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                return;
            }
            issuedCount++;
            var receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"standin-" + issuedCount + "\",\"Payload\":\"" + productId + "\"}";
            issuedReceipts.Add(receipt);
            product.receipt = receipt;
            // Whatever ProcessPurchase returns is ignored here, unlike Unity IAP, where a result
            // of Complete finishes the transaction with the store.
            SdkCalls.NextFrame(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }

        public void ConfirmPendingPurchase(Product product)
        {
            // Only logs here, unlike Unity IAP, where this finishes a transaction that
            // ProcessPurchase left pending.
            SdkCalls.Print("[IAP] confirm " + product.definition.id);
        }
    }
}
