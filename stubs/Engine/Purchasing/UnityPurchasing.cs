// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing stand-in: it lists the products it is given and answers every purchase unpaid.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum PurchaseProcessingResult { Pending = 1 }

    public enum InitializationFailureReason { NoProductsAvailable = 1 }

    public enum PurchaseFailureReason { PaymentDeclined = 5 }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }

    public class ConfigurationBuilder
    {
        readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        internal IEnumerable<ProductDefinition> products { get { return definitions; } }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString = "$0.99";
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        /// <summary>After a purchase: JSON {"Store","TransactionID","ProductId","Payload"}.</summary>
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(Product[] products) { this.products = products; }

        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    /// <summary>
    /// Initialize answers OnInitialized with the builder's products, all available, on the next tick of the frame loop
    /// (OnInitializeFailed(NoProductsAvailable) when there are none). Every InitiatePurchase answers, on the next tick,
    /// OnPurchaseFailed(product, PaymentDeclined): nothing is paid. Only TestApproveNextPurchase() makes the next one
    /// succeed: ProcessPurchase gets the product with a receipt whose Payload the store signs (HMAC-SHA256 of
    /// product_id + "|" + transaction_id under the setting BILLING_SECRET), so the game's server can tell a paid one.
    /// </summary>
    public static class UnityPurchasing
    {
        static bool approveNext;

        // An approval is the test's own, for the game it runs: a new start (Player.Reset) drops one not used.
        static UnityPurchasing() { Player.onReset += () => approveNext = false; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Later(() =>
            {
                Product[] products = builder.products.Select(d => new Product(d) { availableToPurchase = true }).ToArray();
                if (products.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
            });
        }

        /// <summary>For tests only: the next InitiatePurchase is paid.</summary>
        public static void TestApproveNextPurchase()
        {
            approveNext = true;
        }

        sealed class ExtensionProvider : IExtensionProvider { }

        sealed class StoreController : IStoreController
        {
            readonly IStoreListener listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (!approveNext)
                {
                    Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                    return;
                }
                approveNext = false;
                string transactionId = "test-" + Guid.NewGuid().ToString("N");
                string payload = "{\"product_id\":\"" + product.definition.id + "\",\"transaction_id\":\"" + transactionId
                    + "\",\"signature\":\"" + Sign(product.definition.id + "|" + transactionId) + "\"}";
                product.receipt = "{\"Store\":\"TestStore\",\"TransactionID\":\"" + transactionId + "\",\"ProductId\":\"" + product.definition.id
                    + "\",\"Payload\":\"" + payload.Replace("\"", "\\\"") + "\"}";
                Later(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
            }

            public void ConfirmPendingPurchase(Product product)
            {
            }
        }

        static string Sign(string text)
        {
            string secret = Environment.GetEnvironmentVariable("BILLING_SECRET");
            if (string.IsNullOrEmpty(secret)) secret = "billing-stand-in-secret";
            byte[] mac = HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret), Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(mac).ToLowerInvariant();
        }

        /// <summary>Runs the action on the frame loop, as the SDK answers later (the frame loop reports an exception in it).</summary>
        static void Later(Action action)
        {
            Player.After(0f, action);
        }
    }
}
