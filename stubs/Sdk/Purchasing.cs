// Stand-in for Unity IAP (UnityEngine.Purchasing). No store is reached: it initialises with the
// configured products and answers every purchase unpaid, a second later as a store would; only a
// test's own call to
// StoreStandIn.AnswerPaid makes it answer paid. Apple restore replays what was bought in this
// session, then calls back true.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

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

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> Products = new List<Product>();

        /// <summary>
        /// Both module arguments are ignored here, whereas Unity IAP uses the module to pick the
        /// store it talks to.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new Product(new ProductDefinition(id, type)));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }

        public string id { get; }
        public string storeSpecificId => id;
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }

        public ProductDefinition definition { get; }
        /// <summary>
        /// Always true here; in Unity IAP it is true only when the store has returned the product.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        internal ProductCollection(IEnumerable<Product> products) { all = products.ToArray(); }

        public Product[] all { get; }
        public Product WithID(string id) => all.FirstOrDefault(a => a.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

        public Product purchasedProduct { get; }
    }

    /// <summary>Stand-in only: how the store answers purchases.</summary>
    public static class StoreStandIn
    {
        internal static bool AnswersPaid { get; private set; }

        /// <summary>For a test's own call only: from now on purchases are paid.</summary>
        public static void AnswerPaid() => AnswersPaid = true;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.Products);
            Engine.Post(() => listener.OnInitialized(store, store));
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener _listener;
            private readonly List<Product> _owned = new List<Product>();

            public Store(IStoreListener listener, IEnumerable<Product> products)
            {
                _listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            public void InitiatePurchase(Product product)
            {
                Engine.Print("Store. Purchase " + product.definition.id + (StoreStandIn.AnswersPaid ? ": paid." : ": unpaid."));
                Engine.Post(() =>
                {
                    if (StoreStandIn.AnswersPaid)
                    {
                        _owned.Add(product);
                        // The returned PurchaseProcessingResult is dropped, so Pending counts as
                        // Complete. Unity IAP keeps a pending purchase open and delivers it again
                        // until it is confirmed.
                        _listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                    else
                    {
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                }, 1);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Engine.Print("Store. Restore, owned: " + _owned.Count + ".");
                Engine.Post(() =>
                {
                    // Replays every product bought, consumables included, whereas Apple's restore
                    // brings back only non-consumables and subscriptions.
                    _owned.ForEach(a => _listener.ProcessPurchase(new PurchaseEventArgs(a)));
                    callback(true);
                });
            }
        }
    }
}
