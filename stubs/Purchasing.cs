/*
 * Stand-in for Unity IAP (UnityEngine.Purchasing), not the real SDK. The store knows the products it
 * is initialised with (each at a placeholder 0.99 USD) and answers unpaid: a purchase fails with
 * PaymentDeclined and a restore finds nothing. Only a test may let a payment through, by setting
 * StandardPurchasingModule.PaymentApprover.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }

        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; } = 0.99m;
        public string localizedPriceString { get; } = "$0.99";
        public string isoCurrencyCode { get; } = "USD";
        public string localizedTitle { get; }

        internal ProductMetadata(string title)
        {
            localizedTitle = title;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        internal Product(string id, ProductType type)
        {
            definition = new ProductDefinition(id, type);
            metadata = new ProductMetadata(id);
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products;
        }

        public Product WithID(string id)
        {
            return _products.Find(p => p.definition.id == id);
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

    public class StandardPurchasingModule : IPurchasingModule
    {
        // The one way to a paid purchase, for tests alone: null (the default) declines every payment.
        public static Func<Product, bool> PaymentApprover;

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> Products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // Both module arguments are ignored in this stub and a new empty builder is returned,
            // whereas in Unity IAP the modules passed in decide which store is used.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new Product(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store l_store = new Store(listener, new ProductCollection(builder.Products));
            // OnInitialized runs before Initialize returns, with the same Store acting as
            // controller and as extension provider, whereas Unity IAP reports initialisation
            // later, once the store has answered.
            listener.OnInitialized(l_store, l_store);
        }
    }

    internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener _listener;

        public ProductCollection products { get; }

        internal Store(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(string productId)
        {
            Product l_product = products.WithID(productId);
            Func<Product, bool> l_approver = StandardPurchasingModule.PaymentApprover;
            if (l_product != null && l_approver != null && l_approver(l_product))
            {
                l_product.transactionID = Guid.NewGuid().ToString("N");
                l_product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + l_product.transactionID + "\",\"Payload\":\"\"}";
                // The PurchaseProcessingResult returned here is ignored, whereas Unity IAP keeps a
                // Pending purchase and delivers it again until it is confirmed.
                _listener.ProcessPurchase(new PurchaseEventArgs(l_product));
            }
            else
            {
                _listener.OnPurchaseFailed(l_product, l_product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined);
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(IStoreExtension)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            // Reports success at once and replays no purchase, unlike Unity IAP on Apple stores,
            // which sends each restored purchase back through ProcessPurchase.
            callback(true);
        }
    }
}
