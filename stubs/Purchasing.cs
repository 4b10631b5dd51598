// Stand-in for Unity IAP (UnityEngine.Purchasing): not the real billing service and no store behind it.
// The host fills StoreConsole as a store's console holds the catalog. Every purchase answers unpaid
// (PaymentDeclined); only a test's own call may set StoreConsole.ApprovePayments.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class StoreConsole
    {
        public static string currency = "";
        public static readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal>();

        // For tests only: nothing in the game, the example or the README sets it.
        public static bool ApprovePayments;
    }

    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode;
        public decimal localizedPrice;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class IDs : List<KeyValuePair<string, string>>
    {
        public void Add(string id, string store) => Add(new KeyValuePair<string, string>(id, store));
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }

        // This machine is neither store, so the product keeps its general id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) => AddProduct(id, type);
    }

    public static class UnityPurchasing
    {
        // The store answers on the next frame, as the real one answers later.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Here the answer is always OnInitialized, even when no product has a price, whereas
            // Unity IAP reports OnInitializeFailed with NoProductsAvailable when no product can be
            // bought.
            Store store = new Store(listener, builder.ids);
            Engine.NextFrame(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            public ProductCollection products { get; } = new ProductCollection();

            public Store(IStoreListener listener, List<string> ids)
            {
                this.listener = listener;
                products.all = ids.Select(id => new Product
                {
                    definition = new ProductDefinition { id = id, storeSpecificId = id },
                    availableToPurchase = StoreConsole.prices.ContainsKey(id),
                    metadata = new ProductMetadata
                    {
                        isoCurrencyCode = StoreConsole.currency,
                        localizedPrice = StoreConsole.prices.GetValueOrDefault(id),
                    },
                }).ToArray();
            }

            public void InitiatePurchase(Product product) => Engine.NextFrame(() =>
            {
                // availableToPurchase is not checked here, so an unpriced product still gets the
                // approve-or-decline answer. Unity IAP fails such a purchase through
                // OnPurchaseFailed with ProductUnavailable.
                if (StoreConsole.ApprovePayments) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            // Nothing to restore.
            public void RestoreTransactions(Action<bool> callback) => callback(false);
        }
    }
}
