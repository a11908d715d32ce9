// Stand-in for Unity's billing package (UnityEngine.Purchasing), only what Purchaser calls. It answers unpaid:
// a purchase fails and a restore finds nothing owned. Only a test's own code may set answerPaid or answerOwned.
using System;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }

    public class Product { }
    public class PurchaseEventArgs { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// This stub ignores the id and type, whereas Unity IAP registers the product so the store
        /// can sell it.
        /// </summary>
        public void AddProduct(string id, ProductType type) { }
    }

    public static class UnityPurchasing
    {
        public static bool answerPaid, answerOwned;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Unity IAP initializes asynchronously and can report failure. This stub calls
            // OnInitialized at once, inside the caller's Start, and never fails.
            Store store = new Store();
            store.listener = listener;
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public IStoreListener listener;

        public void InitiatePurchase(string productId)
        {
            if (UnityPurchasing.answerPaid)
            {
                listener.ProcessPurchase(new PurchaseEventArgs());
            }
            else
            {
                listener.OnPurchaseFailed(new Product(), PurchaseFailureReason.PaymentDeclined);
            }
        }

        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            if (UnityPurchasing.answerOwned)
            {
                listener.ProcessPurchase(new PurchaseEventArgs());
            }
            callback(true);
        }
    }
}
