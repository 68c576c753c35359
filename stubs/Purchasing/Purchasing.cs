// Plain stand-in for the store purchasing (billing) library (UnityEngine.Purchasing); it answers unpaid: the types and members the project's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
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
    public enum PurchaseFailureReason { }
    public enum InitializationFailureReason { }
    public enum ProductType { Consumable}
    public class PurchaseEventArgs { public Product purchasedProduct => null; }
    public class Product
    {
        public ProductDefinition definition => null;
        public ProductMetadata metadata => null;
        public bool availableToPurchase => false;
        public string receipt => null;
    }
    public class ProductDefinition { public string id => null; }
    public class ProductMetadata { public string localizedTitle => null; public string localizedDescription => null; public string isoCurrencyCode => null; public decimal localizedPrice => 0; }
    public class ProductCollection { public Product WithID(string id) => null; public Product[] all => null; }
    public class IDs : IEnumerable<KeyValuePair<string, string>> { public void Add(string id, params string[] stores) { } public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => null; IEnumerator IEnumerable.GetEnumerator() => null; }
    public class ConfigurationBuilder
    {
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => null;
        public T Configure<T>() where T : IStoreConfiguration => default;
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) => null;
    }
    public static class UnityPurchasing { public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) { } }
    public class StandardPurchasingModule : IPurchasingModule { public static StandardPurchasingModule Instance() => null; }
    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
    public class AppleAppStore { public const string Name = "AppleAppStore"; }
    public class GooglePlay { public const string Name = "GooglePlay"; }
    public class MacAppStore { public const string Name = "MacAppStore"; }
    public class WinRT { public const string Name = "WinRT"; }
}
