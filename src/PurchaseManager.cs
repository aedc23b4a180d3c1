/*
 * The store listener. Registers the chapter-unlock products (non-consumable) and the donation
 * products (consumable) with the billing API, keeps the store's prices for the unlock row and
 * hands every finished purchase on to the listeners, the ads and the analytics.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Lives as a component in a scene: Awake publishes it as Instance, Start registers the products,
/// and the billing API then calls the IStoreListener methods below, so any Buy or restore call made
/// before OnInitialized only logs a failure.
/// </summary>
public class PurchaseManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set in Awake, so it is null for code that reads it before this component has awakened; a
    /// second PurchaseManager replaces the first.
    /// </summary>
    public static PurchaseManager Instance { get; private set; }

    /// <summary>
    /// Chapter unlocks, in the order of the unlock buttons.
    /// </summary>
    [SerializeField]
    private string[] nonConsumableProductIds;

    /// <summary>
    /// Donations, offered by the same buttons once a purchase is saved.
    /// </summary>
    [SerializeField]
    private string[] consumableProductIds;

    /// <summary>
    /// Shown on the unlock buttons when the store gives no prices.
    /// </summary>
    public string[] dummyNCPrices;

    /// <summary>
    /// Null until the store is initialized.
    /// </summary>
    [NonSerialized]
    public string[] pricesNC, pricesC;
    /// <summary>
    /// The ISO code of the last product in the list that the store returned; it stays null when the
    /// store knows none of them.
    /// </summary>
    [NonSerialized]
    public string currencyNC, currencyC;

    /// <summary>
    /// The int is the product's position in nonConsumableProductIds, the same index that
    /// BuyNonConsumable takes.
    /// </summary>
    public event Action<PurchaseEventArgs, int> OnPurchaseNonConsumable;
    public event Action<PurchaseEventArgs> OnPurchaseConsumable;
    public event Action<string> DebugMsg;

    private IStoreController storeController;
    private IExtensionProvider storeExtensions;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Products are registered only while this instance holds no controller, so they are not
        // registered a second time.
        if (IsInitialized()) return;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var id in nonConsumableProductIds) builder.AddProduct(id, ProductType.NonConsumable);
        foreach (var id in consumableProductIds) builder.AddProduct(id, ProductType.Consumable);
        // Returns before the store answers; the outcome arrives in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return storeController != null && storeExtensions != null;
    }

    public void BuyNonConsumable(int index)
    {
        BuyProduct(nonConsumableProductIds, index);
    }

    public void BuyConsumable(int index)
    {
        BuyProduct(consumableProductIds, index);
    }

    void BuyProduct(string[] productIds, int index)
    {
        if (!IsInitialized())
        {
            Log("BuyProduct FAIL. Not initialized.");
            return;
        }

        // An index outside the array gives null without asking the store, so it fails the same way
        // as a product the store cannot sell.
        Product product = index >= 0 && index < productIds.Length ? storeController.products.WithID(productIds[index]) : null;
        if (product == null || !product.availableToPurchase)
        {
            Log("BuyProduct FAIL. Product " + index + " is not available for purchase.");
            return;
        }

        Log("Purchasing product: " + product.definition.id);
        // The outcome comes back later through ProcessPurchase or OnPurchaseFailed, not from this
        // call.
        storeController.InitiatePurchase(product);
    }

    /// <summary>
    /// The store hands restored purchases to ProcessPurchase, like new ones.
    /// </summary>
    public void TryToRestorePurchases()
    {
        if (!IsInitialized())
        {
            Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        Log("RestorePurchases started.");
        storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
        {
            Log("RestorePurchases finished: " + result + ". Without further messages there was nothing to restore.");
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensions = extensions;

        // The controller must be stored first, because Prices looks up every id in
        // storeController.products.
        pricesNC = Prices(nonConsumableProductIds, out currencyNC);
        pricesC = Prices(consumableProductIds, out currencyC);
        Log("OnInitialized: PASS");
    }

    /// <summary>
    /// Returns one string per id, in the same order. A found product gives its localized price in
    /// invariant form, so 0.99 becomes "0.99" whatever the device culture. An id the store does not
    /// return takes the entry at the same index of dummyNCPrices, or an empty string past its end.
    /// </summary>
    string[] Prices(string[] productIds, out string currency)
    {
        currency = null;
        var prices = new string[productIds.Length];
        for (int i = 0; i < productIds.Length; i++)
        {
            Product product = storeController.products.WithID(productIds[i]);
            if (product == null)
            {
                prices[i] = i < dummyNCPrices.Length ? dummyNCPrices[i] : "";
                continue;
            }
            prices[i] = product.metadata.localizedPrice.ToString(CultureInfo.InvariantCulture);
            currency = product.metadata.isoCurrencyCode;
        }
        return prices;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Log("OnInitializeFailed InitializationFailureReason: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Product product = args.purchasedProduct;
        string id = product.definition.id;
        // Unlock ids are checked first: the id at position 2 of nonConsumableProductIds reaches
        // the listeners as index 2.
        int index = Array.IndexOf(nonConsumableProductIds, id);

        if (index >= 0)
        {
            Log("ProcessPurchase: PASS. Product: " + id);
            if (OnPurchaseNonConsumable != null) OnPurchaseNonConsumable(args, index);
        }
        else if (Array.IndexOf(consumableProductIds, id) >= 0)
        {
            Log("ProcessPurchase: PASS. Product: " + id);
            if (OnPurchaseConsumable != null) OnPurchaseConsumable(args);
        }
        else
        {
            Log("ProcessPurchase: FAIL. Unrecognized product: " + id);
            // Complete is returned on this path as well, so the store finishes the transaction,
            // but the ads and analytics are not told.
            return PurchaseProcessingResult.Complete;
        }

        // Listeners run before the ads and analytics; the decimal price is narrowed to float for
        // the analytics call.
        if (AdManager.Instance != null) AdManager.Instance.OnPurchaseFinished();
        DevToDevAnalytics.Instance.PurchaseSuccess(product.transactionID, (float)product.metadata.localizedPrice, id, product.metadata.isoCurrencyCode);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Log("OnPurchaseFailed: FAIL. Product: " + (product != null ? product.definition.id : "none") + ", PurchaseFailureReason: " + failureReason);
    }

    void Log(string message)
    {
        Debug.Log(message);
        if (DebugMsg != null) DebugMsg(message);
    }
}
