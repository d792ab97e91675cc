// Stands in for Unity IAP (the store) as the game uses it: it answers unpaid; no receipt exists unless a test grants one.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum InitializationFailureReason { }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>Store-specific ids of a product: `new IDs { { id, store } }`.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                _byStore[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => _byStore.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> Products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            Products.Add(new Product(id));
            return this;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        internal Product(string id)
        {
            this.id = id;
        }

        internal string id { get; }

        public bool hasReceipt => StoreStandIn.HasReceipt(id);

        public ProductMetadata metadata { get; } = new ProductMetadata { localizedPriceString = StoreStandIn.LocalizedPrice };
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products;
        }

        public Product WithID(string id) => _products.Find(p => p.id == id);
    }

    public class PurchaseEventArgs
    {
    }

    public static class UnityPurchasing
    {
        /// <summary>The store answers on the next frame with OnInitialized.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StoreStandIn.Controller(listener, new ProductCollection(builder.Products));
            FrameRunner.Post(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>The store's side: prices, receipts and the purchases asked for. Nothing is ever paid here.</summary>
    public static class StoreStandIn
    {
        private static readonly HashSet<string> _receipts = new HashSet<string>();
        private static readonly List<string> _requests = new List<string>();

        /// <summary>The price every product shows (a plain setting).</summary>
        public static string LocalizedPrice = "$4.99";

        /// <summary>Product ids whose purchase was asked for, in order (a record for tests).</summary>
        public static IReadOnlyList<string> PurchaseRequests => _requests;

        static StoreStandIn()
        {
            FrameRunner.ResetHooks += () =>
            {
                _receipts.Clear();
                _requests.Clear();
            };
        }

        /// <summary>Test only: makes the store hold a receipt for the product, as if its owner had paid.</summary>
        public static void GrantReceipt(string productId) => _receipts.Add(productId);

        internal static bool HasReceipt(string productId) => _receipts.Contains(productId);

        internal sealed class Controller : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener _listener;

            internal Controller(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            /// <summary>On the next frame: ProcessPurchase if a receipt is held, else the payment is declined.</summary>
            public void InitiatePurchase(string productId)
            {
                _requests.Add(productId);
                Product product = products.WithID(productId);
                FrameRunner.Post(() =>
                {
                    if (product == null)
                    {
                        _listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                    }
                    else if (product.hasReceipt)
                    {
                        _listener.ProcessPurchase(new PurchaseEventArgs());
                    }
                    else
                    {
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }
        }
    }
}
