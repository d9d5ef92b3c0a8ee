using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

using Dorretra.Network;
using SimpleJSON;

namespace Stores
{
    /// <summary>
    /// The in-app store (Unity IAP). Init lists the server's payment items (payment_arr) as
    /// consumables. A purchase the store reports as paid is kept pending and its receipt sent to the
    /// server (payment/verify-receipt); only the server's reply grants anything (its user_update is
    /// applied by RestaurantRequest.UpdateGameData), and the purchase is confirmed once the server has
    /// answered. Nothing is ever granted here.
    /// </summary>
    public class UnityPurchasingManager : Singleton<UnityPurchasingManager>, IStoreListener, IRequestCallBack
    {
        public bool isInited = false;
        public bool isInitFailed = false;
        public string initError = string.Empty;

        private bool _isIniting = false;
        private bool _debugLog = false;

        private IStoreController _storeController;

        /// <summary>
        /// Paid purchases waiting for the server's verification, by product id.
        /// </summary>
        private Dictionary<string, Product> _pendingProducts = new Dictionary<string, Product>();

        public void SetDebugLog(bool enable)
        {
            _debugLog = enable;
        }

        /// <summary>
        /// Builds the catalogue from GameDataManager's payment items. With no items yet it fails and
        /// is tried again when payment_arr arrives.
        /// </summary>
        public void Init()
        {
            if (isInited || _isIniting)
                return;

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            int productCount = 0;
            foreach (PaymentItemData paymentItem in Singleton<GameDataManager>.Instance.listPaymentItem)
            {
                if (string.IsNullOrEmpty(paymentItem.productID))
                    continue;
                builder.AddProduct(paymentItem.productID, ProductType.Consumable);
                productCount += 1;
            }

            if (productCount == 0)
            {
                isInitFailed = true;
                initError = "No payment items";
                DebugLog("Init skipped: " + initError);
                return;
            }

            _isIniting = true;
            isInitFailed = false;
            initError = string.Empty;
            DebugLog("Init with " + productCount + " products");
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Null before the store is initialised or for an unknown id.
        /// </summary>
        public Product GetProductByID(string productId)
        {
            if (_storeController == null || string.IsNullOrEmpty(productId))
                return null;
            return _storeController.products.WithID(productId);
        }

        public void PurchaseProduct(string productId)
        {
            if (!isInited || _storeController == null)
            {
                DebugLog("PurchaseProduct(" + productId + ") failed: store not initialised");
                return;
            }

            Product product = GetProductByID(productId);
            if (product == null || !product.availableToPurchase)
            {
                DebugLog("PurchaseProduct(" + productId + ") failed: product not available");
                return;
            }

            DebugLog("PurchaseProduct " + productId);
            _storeController.InitiatePurchase(product);
        }

        #region IStoreListener
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _isIniting = false;
            isInited = true;
            isInitFailed = false;
            initError = string.Empty;
            DebugLog("Init success");

            SimpleBroadcastEvent.GameDataPaymentItemUpdate();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            _isIniting = false;
            isInitFailed = true;
            initError = error.ToString();
            DebugLog("Init failed: " + initError);
        }

        /// <summary>
        /// The store says the product is paid: the receipt goes to the server, which grants the
        /// content. The purchase stays pending until the server answers.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;
            string productId = product.definition.id;
            DebugLog("ProcessPurchase " + productId);

            _pendingProducts[productId] = product;

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("receipt", product.receipt);
            parameters.Add("product_id", productId);
            Singleton<RestaurantRequest>.Instance.CallAPI(RestaurantURL.API_PAYMENT_VERIFY_RECEIPT, parameters, this);

            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            // Nothing is granted for a failed purchase.
            DebugLog("OnPurchaseFailed " + (product != null ? product.definition.id : string.Empty) + ": " + reason);
        }
        #endregion

        /// <summary>
        /// The server's answer to verify-receipt. Its user_update has already been applied. Once the
        /// server has decided (success or a soft failure such as an invalid or used receipt) the
        /// pending purchase is confirmed; after a connection error or a server failure it stays
        /// pending, and the store delivers it again at the next start.
        /// </summary>
        public RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
        {
            if (request.url != RestaurantURL.API_PAYMENT_VERIFY_RECEIPT)
                return RequestCallbackResult.Continue;

            string productId = null;
            if (request.parameters != null)
                request.parameters.TryGetValue("product_id", out productId);

            Product product;
            if (string.IsNullOrEmpty(productId) || !_pendingProducts.TryGetValue(productId, out product))
                return RequestCallbackResult.Continue;

            if (!string.IsNullOrEmpty(request.connectionError) || jsonNode == null || jsonNode["error_code"] == null)
            {
                DebugLog("Verify receipt " + productId + ": no answer, purchase left pending");
                return RequestCallbackResult.Continue;
            }

            int errorCode = jsonNode["error_code"].AsInt;
            if (errorCode > 0)
            {
                DebugLog("Verify receipt " + productId + ": server error " + errorCode + ", purchase left pending");
                return RequestCallbackResult.Continue;
            }

            DebugLog("Verify receipt " + productId + (errorCode == 0 ? ": granted" : ": refused (" + errorCode + ")"));
            _pendingProducts.Remove(productId);
            if (_storeController != null)
                _storeController.ConfirmPendingPurchase(product);

            return RequestCallbackResult.Continue;
        }

        private void DebugLog(string message)
        {
            if (_debugLog)
                Debug.Log("UnityPurchasingManager " + message);
        }
    }
}
