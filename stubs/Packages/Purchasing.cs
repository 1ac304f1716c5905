// Stand-in for Unity IAP (UnityEngine.Purchasing, no billing service): products as configured, every purchase declined unless a test completes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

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
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>Store-specific product ids: the id each named store knows the product by.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> storeIds = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                storeIds[store] = id;
            }
        }

        internal string For(string store)
        {
            string id;
            return storeIds.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return storeIds.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        public readonly string id;
        public readonly string storeSpecificId;
        public readonly ProductType type;

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class Product
    {
        public readonly ProductDefinition definition;
        public bool availableToPurchase { get; private set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            // Always true in this stub; in Unity IAP it depends on what the store reports for the
            // product.
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        public readonly Product[] all;

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public readonly Product purchasedProduct;

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored; only the products added later are kept.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        /// <summary>The store here is the Android one, so a product's store-specific id is its GooglePlay id if it has one.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // Always takes the GooglePlay id, whereas Unity IAP uses the id for the store of the
            // platform it runs on.
            string storeId = storeIDs != null ? storeIDs.For(GooglePlay.Name) : null;
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, storeId ?? id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal readonly IStoreListener listener;

            internal Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                // Every purchase the game starts is recorded and declined with PaymentDeclined at
                // once; Unity IAP hands it to the store and reports the outcome later, through
                // ProcessPurchase or OnPurchaseFailed.
                Attempts.Add(product.definition.id);
                Debug.Log("[iap] purchase " + product.definition.id + " declined: " + PurchaseFailureReason.PaymentDeclined);
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null)
                {
                    Debug.Log("[iap] purchase " + productId + ": no such product");
                    return;
                }
                InitiatePurchase(product);
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            /// <summary>Nothing was ever paid through this store, so there is nothing to restore.</summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("[iap] restore: nothing to restore");
                callback?.Invoke(true);
            }
        }

        static readonly List<Store> stores = new List<Store>();

        /// <summary>Host-readable: the product id of every purchase the game started, in order.</summary>
        public static readonly List<string> Attempts = new List<string>();
        /// <summary>Host-readable: the product id of every purchase a test completed, in order.</summary>
        public static readonly List<string> Completed = new List<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new ProductCollection(builder.products.Select(d => new Product(d)).ToArray());
            var store = new Store(listener, products);
            stores.Add(store);
            Debug.Log("[iap] initialised with " + products.all.Length + " products");
            // Calls OnInitialized at once and never OnInitializeFailed, even with no products;
            // Unity IAP initialises asynchronously and can fail, for example with
            // NoProductsAvailable.
            listener.OnInitialized(store, store);
        }

        /// <summary>
        /// Test side only: pays for a product, as if the player had bought it, on the latest store that sells it,
        /// and hands it to that store's listener's ProcessPurchase.
        /// </summary>
        public static PurchaseProcessingResult CompletePurchaseForTest(string productId)
        {
            for (int i = stores.Count - 1; i >= 0; i--)
            {
                Product product = stores[i].products.WithID(productId);
                if (product != null)
                {
                    Completed.Add(productId);
                    Debug.Log("[iap] purchase " + productId + " paid");
                    return stores[i].listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }
            throw new InvalidOperationException("No initialised store sells " + productId);
        }

        /// <summary>Host side: forgets the stores and the records.</summary>
        public static void Reset()
        {
            stores.Clear();
            Attempts.Clear();
            Completed.Clear();
        }
    }
}
