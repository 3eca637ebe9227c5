// Stand-in for Unity IAP: billing that answers "not paid" (every purchase fails) unless a test approves it.
using System.Collections.Generic;
using LitJson;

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
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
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
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreConfiguration
    {
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        // TEST ONLY: when a test sets this, purchases are approved with a fake receipt. Off by
        // default; nothing in the program sets it, so every real purchase fails as not paid.
        public static bool TestOnlyApprovePurchases;

        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public bool enabled { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
            enabled = true;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all
        {
            get { return products; }
        }

        public Product WithID(string id)
        {
            foreach (var product in products)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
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

    public class ConfigurationBuilder
    {
        private class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public string publicKey;

            public void SetPublicKey(string key)
            {
                publicKey = key;
            }
        }

        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        private readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The modules are ignored here, unlike Unity IAP, which builds its store from them.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            // Every T gets the one Google Play configuration, and a T it doesn't implement throws
            // InvalidCastException. Unity IAP instead returns the configuration for T.
            return (T)(object)googlePlay;
        }
    }

    public static class UnityPurchasing
    {
        private class StoreController : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;
            private readonly HashSet<Product> pending = new HashSet<Product>();
            private static int transactionCount;

            public ProductCollection products { get; private set; }

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null || products.WithID(product.definition.id) != product)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (pending.Contains(product))
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                    return;
                }
                if (!StandardPurchasingModule.TestOnlyApprovePurchases)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                transactionCount++;
                product.transactionID = "TEST." + transactionCount;
                product.receipt = TestReceipt(product);
                pending.Add(product);
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                {
                    ConfirmPendingPurchase(product);
                }
            }

            public void ConfirmPendingPurchase(Product product)
            {
                pending.Remove(product);
            }

            private static string TestReceipt(Product product)
            {
                var purchase = new Dictionary<string, object>
                {
                    { "orderId", product.transactionID },
                    { "packageName", "test" },
                    { "productId", product.definition.storeSpecificId },
                    { "purchaseTime", 0L },
                    { "purchaseState", 0 },
                    { "purchaseToken", "test-token-" + transactionCount },
                };
                var payload = new Dictionary<string, object>
                {
                    { "json", JsonMapper.ToJson(purchase) },
                    { "signature", "" },
                };
                var receipt = new Dictionary<string, object>
                {
                    { "Store", "GooglePlay" },
                    { "TransactionID", product.transactionID },
                    { "Payload", JsonMapper.ToJson(payload) },
                };
                return JsonMapper.ToJson(receipt);
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var products = new List<Product>();
            foreach (var definition in builder.products)
            {
                // Each product gets a fixed zero-yen price with its id as title, unlike Unity IAP,
                // which takes metadata from the store.
                products.Add(new Product(definition, new ProductMetadata("¥0", definition.id, string.Empty, "JPY", 0m)));
            }
            var controller = new StoreController(listener, new ProductCollection(products.ToArray()));
            listener.OnInitialized(controller, controller);
        }
    }
}
