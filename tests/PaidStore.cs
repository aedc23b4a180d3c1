// The paid store that only tests hand to the billing stand-in: every product at 0.99 USD, buying
// succeeds, restore hands back the non-consumables bought while it was on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

public class PaidStore : IStoreController, IExtensionProvider, IAppleExtensions
{
    /// <summary>
    /// Static, so it is shared by every PaidStore opened since On was last set, and restore can see
    /// non-consumables bought through an earlier store. Setting On either way empties it.
    /// </summary>
    static readonly HashSet<string> owned = new HashSet<string>();
    readonly IStoreListener listener;

    public static bool On
    {
        set
        {
            owned.Clear();
            // True installs Open as the store factory that StandardPurchasingModule uses, and
            // false removes it. Tests set On before launching, so the module picks the store up
            // during that launch.
            StandardPurchasingModule.Store = value ? Open : null;
        }
    }

    static void Open(IStoreListener listener, ProductDefinition[] definitions)
    {
        // Each definition becomes an available product priced 0.99 USD.
        var store = new PaidStore(listener, new ProductCollection(definitions.Select(d => new Product
        {
            definition = d,
            metadata = new ProductMetadata { localizedPrice = 0.99m, isoCurrencyCode = "USD" },
            availableToPurchase = true
        }).ToArray()));
        // The store is passed as both the controller and the extension provider.
        listener.OnInitialized(store, store);
    }

    PaidStore(IStoreListener listener, ProductCollection products)
    {
        this.listener = listener;
        this.products = products;
    }

    public ProductCollection products { get; }

    public void InitiatePurchase(Product product)
    {
        product.transactionID = Guid.NewGuid().ToString("N");
        // Only non-consumables are remembered for restore. Consumables are delivered but never
        // replayed.
        if (product.definition.type == ProductType.NonConsumable) owned.Add(product.definition.id);
        // Delivery happens synchronously inside the call, with a fresh 32-hex-digit id from the
        // "N" format.
        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
    }

    /// <summary>
    /// Only extension types this class implements itself, such as IAppleExtensions, are returned.
    /// Any other type gets default(T).
    /// </summary>
    public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default(T);

    public void RestoreTransactions(Action<bool> callback)
    {
        // Replays delivery for each remembered id found in this store's collection. Owned ids
        // missing from it are skipped.
        foreach (var product in products.products.Where(p => owned.Contains(p.definition.id)))
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        // Restore always reports success, even when nothing was replayed.
        callback(true);
    }
}
