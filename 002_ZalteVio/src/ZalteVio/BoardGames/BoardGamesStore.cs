/*
 * Adapts the shared store base to this app: it reads ownership from IndiaGameApp, puts the first
 * SKU's price on the app's purchase label, hands bought or restored product ids to the app, and
 * shows popups for verification waits and failures. Each override also calls the matching base
 * handler.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZalteVio.BoardGames {
public class BoardGamesStore : StoreBase {
    /// <summary>
    /// Assigned in Awake, so it stays null until a store has awoken.
    /// </summary>
    public static BoardGamesStore Instance = null;
    public override bool IsPurchased
    {
        get
        {
            return IndiaGameApp.IsPurchased;
        }
    }
    protected override void Awake()
    {
        base.Awake();
        Instance = this;
       
    }

    protected override void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
        // Only the first SKU's price is shown; with a null or empty list the label keeps its text.
        if (skus != null && skus.Count > 0)
        {
            GoogleSkuInfo skuInfo = skus[0];
            IndiaGameApp.Instance.PurchaseText.text = skuInfo.price;
        }
        base.QueryInventorySucceededEvent(purchases, skus);
    }

    protected override void PurchaseSucceededEvent(GooglePurchase purchase)
    {
       
        base.PurchaseSucceededEvent(purchase);
        // The second argument is false here and true in RestoredProduct, which separates new
        // purchases from restores.
        IndiaGameApp.Instance.OnPurchased(purchase.productId, false);
    }

    protected override void RestoredProduct(GooglePurchase purchase)
    {
        base.RestoredProduct(purchase);
     
         IndiaGameApp.Instance.OnPurchased(purchase.productId, true);
    }
    protected override void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature) {
        PopupDialog.ShowPopup("PurchaseCompleteAwaitingVerificationEvent", 5.5f, false);
        base.PurchaseCompleteAwaitingVerificationEvent(purchaseData, signature);
    }

	protected override void PurchaseFailedEvent(string error) {
        PopupDialog.ShowPopup("Purchase failed " + error, 5.5f, true);
		base.PurchaseFailedEvent(error);
	}

   
}
}
