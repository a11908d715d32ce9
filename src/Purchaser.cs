/*
 * Connects the game to the store for a single non-consumable product and reports results to
 * SushiCatsManager through _scM. Start registers the product and initializes the store. Until
 * OnInitialized stores the controller and extension provider, buying and restoring only log. Each
 * purchase handed to ProcessPurchase is reported as either bought or restored, depending on
 * whether a restore is running, and is always marked complete.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
    public SushiCatsManager _scM;

    // The one non-consumable product: removing the ads.
    string removeAdsProductId = "removeads";

    IStoreController m_StoreController;
    IExtensionProvider m_StoreExtensionProvider;
    // Purchases that come back while a restore runs are restored, not bought.
    bool restoring = false;

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(removeAdsProductId, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyNonConsumable()
    {
        if (m_StoreController == null)
        {
            Debug.Log("Purchase failed: the store is not initialized.");
            return;
        }
        m_StoreController.InitiatePurchase(removeAdsProductId);
    }

    public void RestorePurchases()
    {
        if (m_StoreExtensionProvider == null)
        {
            Debug.Log("Restore failed: the store is not initialized.");
            return;
        }
        Debug.Log("Restoring purchases.");
        restoring = true;
        // The restore goes through the Apple store extension. The flag is cleared only in the
        // callback, whatever result it reports.
        m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
        {
            restoring = false;
            Debug.Log("Restore finished: " + result);
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (restoring)
        {
            _scM.RestoredPurchase();
        }
        else
        {
            _scM.purchasedRemoveAds();
        }
        // Complete tells the store the purchase has been delivered, so the store does not hand it
        // back again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchase failed: " + failureReason);
    }
}
