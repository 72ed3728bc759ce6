/*
 * In-app purchases through Unity IAP. On first use it sets up the store with the shop items sold for
 * money; a completed purchase publishes a PurchaseEvent with the shop item's id.
 */
using UnityEngine.Purchasing;

/// <summary>
/// Static facade over Unity IAP; its single instance exists to receive the store's listener
/// callbacks.
/// </summary>
public class IAPSystem : IStoreListener
{
    private static IAPSystem _instance;
    private static IStoreController _controller;
    private static IExtensionProvider _extensions;

    /// <summary>
    /// The first access starts store setup: bundles are registered as non-consumable and
    /// game-currency items as consumable, each under m_prefixIAP plus its item id. Setup completes
    /// asynchronously, so this returns null until OnInitialized has run, and since _instance is set
    /// first, setup is never started again, even if it failed.
    /// </summary>
    private static IStoreController Controller
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IAPSystem();
                ConfigurationBuilder l_builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                foreach (ShopItem l_item in Bloop.Game.Data.m_shopItems)
                {
                    if (l_item.m_type == ShopItemType.GameCurrency || l_item.m_type == ShopItemType.Bundle)
                    {
                        l_builder.AddProduct(Bloop.Game.Data.m_prefixIAP + l_item.m_itemId, l_item.m_type == ShopItemType.Bundle ? ProductType.NonConsumable : ProductType.Consumable);
                    }
                }
                UnityPurchasing.Initialize(_instance, l_builder);
            }
            return _controller;
        }
    }

    public static void BuyProduct(string p_itemId)
    {
        // Skips the purchase while the store is not yet initialized.
        if (Controller != null)
        {
            _controller.InitiatePurchase(Bloop.Game.Data.m_prefixIAP + p_itemId);
        }
    }

    public static string Price(string p_itemId)
    {
        // Yields an empty string while the store is uninitialized or the id has no product.
        Product l_product = Controller != null ? _controller.products.WithID(Bloop.Game.Data.m_prefixIAP + p_itemId) : null;
        return l_product != null ? l_product.metadata.localizedPriceString : string.Empty;
    }

    public static void RestorePurchases()
    {
        if (Controller != null)
        {
            // The restore is requested through the Apple extension, and its result callback does
            // nothing.
            _extensions.GetExtension<IAppleExtensions>().RestoreTransactions(p_result => { });
        }
    }

    public void OnInitialized(IStoreController p_controller, IExtensionProvider p_extensions)
    {
        _controller = p_controller;
        _extensions = p_extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason p_error)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs p_args)
    {
        Product l_product = p_args.purchasedProduct;
        // Strips m_prefixIAP from the store id so subscribers get the shop item id back, then
        // completes the transaction at once.
        NotificationSystem.Publish(new PurchaseEvent(l_product.definition.id.Substring(Bloop.Game.Data.m_prefixIAP.Length), l_product));
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product p_product, PurchaseFailureReason p_reason)
    {
    }
}
