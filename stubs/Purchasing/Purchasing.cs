// Plain stand-in for the store purchasing (billing) library (UnityEngine.Purchasing); it answers unpaid: the types and members the project's code calls.
// The store offers the products the builder was given (title = id, a fixed price) and answers on the listener
// through the frame loop, as a real store answers later. A purchase fails unpaid unless a test set StandInStore.paidByTest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
namespace UnityEngine.Purchasing
{
    public interface IStoreController { ProductCollection products { get; } void InitiatePurchase(Product product); void ConfirmPendingPurchase(Product product); }
    public interface IExtensionProvider { }
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }
    public enum PurchaseProcessingResult { Pending }
    public enum PurchaseFailureReason { ProductUnavailable, ExistingPurchasePending, PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum ProductType { Consumable}
    public class PurchaseEventArgs { internal Product m_product; public Product purchasedProduct => m_product; }
    public class Product
    {
        internal ProductDefinition m_definition;
        internal ProductMetadata m_metadata;
        internal string m_receipt;
        public ProductDefinition definition => m_definition;
        public ProductMetadata metadata => m_metadata;
        /// <summary>
        /// This is always true here, whatever the product. In the library this flag comes from the
        /// store's answer for that product.
        /// </summary>
        public bool availableToPurchase => true;
        // the last purchase's receipt; null until one is paid
        public string receipt => m_receipt;
    }
    public class ProductDefinition
    {
        internal string m_id, m_store;
        public string id => m_id;
    }
    public class ProductMetadata
    {
        internal string m_title;
        public string localizedTitle => m_title;
        /// <summary>
        /// Every product gets an empty description, the currency USD and the price 0.99. The
        /// library fills these from the store, per product and locale.
        /// </summary>
        public string localizedDescription => "";
        public string isoCurrencyCode => "USD";
        public decimal localizedPrice => 0.99m;
    }
    public class ProductCollection
    {
        internal Product[] m_all = new Product[0];
        public Product WithID(string id) => m_all.FirstOrDefault(p => p.definition.id == id);
        public Product[] all => m_all;
    }
    // store name -> the product's id in that store
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) m_ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => m_ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();
        readonly StoreConfiguration m_configuration = new StoreConfiguration();
        /// <summary>
        /// The modules are ignored, so no module affects the configuration built here.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public T Configure<T>() where T : IStoreConfiguration => m_configuration is T t ? t : throw new ArgumentException("no store configuration " + typeof(T).Name);
        // a second product with the same id is ignored
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            if (m_products.Any(p => p.id == id)) return this;
            m_products.Add(new ProductDefinition { m_id = id, m_store = storeIDs?.Select(s => s.Key).FirstOrDefault() });
            return this;
        }
        /// <summary>
        /// The key is only stored; nothing here checks receipts against it.
        /// </summary>
        sealed class StoreConfiguration : IGooglePlayConfiguration { public string publicKey; public void SetPublicKey(string key) { publicKey = key; } }
    }
    // Only a test sets this, to make the stand-in store take payment; the program never does.
    public static class StandInStore { public static bool paidByTest; }
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new Controller(listener, builder.m_products.Select(d => new Product { m_definition = d, m_metadata = new ProductMetadata { m_title = d.id } }).ToArray());
            PlayerLoop.Post(() =>
            {
                if (controller.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(controller, new Extensions());
            });
        }
        sealed class Extensions : IExtensionProvider { }
        sealed class Controller : IStoreController
        {
            readonly IStoreListener m_listener;
            readonly HashSet<Product> m_pending = new HashSet<Product>();
            public ProductCollection products { get; } = new ProductCollection();
            public Controller(IStoreListener listener, Product[] all) { m_listener = listener; products.m_all = all; }
            // unpaid: OnPurchaseFailed; paid by a test: ProcessPurchase with a receipt, pending until confirmed
            public void InitiatePurchase(Product product)
            {
                PlayerLoop.Post(() =>
                {
                    if (product == null || !products.all.Contains(product)) m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    else if (m_pending.Contains(product)) m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                    else if (!StandInStore.paidByTest) m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    else
                    {
                        product.m_receipt = receipt(product);
                        if (m_listener.ProcessPurchase(new PurchaseEventArgs { m_product = product }) == PurchaseProcessingResult.Pending) m_pending.Add(product);
                    }
                });
            }
            public void ConfirmPendingPurchase(Product product) { if (product != null) m_pending.Remove(product); }
            // The library's unified receipt: Store, TransactionID, Payload. A Google Play payload is the purchase
            // JSON with its signature (empty: the stand-in store has no signing key); other stores get base64 data.
            static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            static string receipt(Product p)
            {
                string transaction = Guid.NewGuid().ToString("N");
                string store = p.definition.m_store ?? "fake";
                string purchase = JsonSerializer.Serialize(new Dictionary<string, object> {
                    ["orderId"] = transaction, ["productId"] = p.definition.id, ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    ["purchaseState"] = 0, ["purchaseToken"] = transaction }, s_json);
                string payload = store == GooglePlay.Name
                    ? JsonSerializer.Serialize(new Dictionary<string, string> { ["json"] = purchase, ["signature"] = "" }, s_json)
                    : Convert.ToBase64String(Encoding.UTF8.GetBytes(purchase));
                return JsonSerializer.Serialize(new Dictionary<string, string> { ["Store"] = store, ["TransactionID"] = transaction, ["Payload"] = payload }, s_json);
            }
        }
    }
    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => s_instance;
    }
    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
    public class AppleAppStore { public const string Name = "AppleAppStore"; }
    public class GooglePlay { public const string Name = "GooglePlay"; }
    public class MacAppStore { public const string Name = "MacAppStore"; }
    public class WinRT { public const string Name = "WinRT"; }
}
