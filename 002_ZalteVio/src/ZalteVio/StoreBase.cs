/*
 * Wraps the GoogleIAB billing plugin. OnEnable subscribes to the plugin's events and calls init
 * with PublicKey; when billing is supported the products in Skus are queried, and the inventory
 * answer fills _products, resets the flags and hands each owned purchase to RestoredProduct. InUse
 * stays true from enabling, a purchase or a query until a result, a failure, AbortPurchase or
 * OnDisable clears it.
 */
using System.Collections.Generic;
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio
{
    /// <summary>
    /// In-app purchase store over the billing plugin. Enabling it binds the billing service and requests the
    /// products; subclasses hear of purchases and restored products through the virtual callbacks.
    /// </summary>
    public abstract class StoreBase : MonoExtended
    {
        public string PublicKey;
        public string[] Skus;
        public bool AutoDisableOnRestored;

        private List<GoogleSkuInfo> _products = new List<GoogleSkuInfo>();
        /// <summary>
        /// Marks an inventory query started by RestorePurchases, so only that query's answer may
        /// disable the store through AutoDisableOnRestored.
        /// </summary>
        private bool _restoring;

        public abstract bool IsPurchased { get; }

        public bool HasRecievedProducts { get; private set; }

        public bool FailedRequestProducts { get; private set; }

        public bool InUse { get; private set; }

        protected virtual void OnEnable()
        {
            GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;

            InUse = true;
            GoogleIAB.init(PublicKey);
        }

        protected virtual void OnDisable()
        {
            GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= PurchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;

            InUse = false;
        }

        public void Purchase(int index)
        {
            // index must lie within Skus, or the array lookup throws.
            Purchase(Skus[index]);
        }

        public void Purchase(string sku)
        {
            InUse = true;
            GoogleIAB.purchaseProduct(sku);
        }

        /// <summary>
        /// Asks the billing service for the owned products; each one comes back through RestoredProduct.
        /// </summary>
        public void RestorePurchases()
        {
            // Set before enabling, so the answer to the query that enabling sets off also counts
            // as a restore.
            _restoring = true;

            // Enabling binds the service, which asks for the inventory by itself.
            if (!Active)
            {
                SetActive(true);
                return;
            }

            InUse = true;
            GoogleIAB.queryInventory(Skus);
        }

        public void AbortPurchase()
        {
            InUse = false;
        }

        public GoogleSkuInfo GetProduct(string sku)
        {
            // List.Find gives the type's default when no product matches, as happens before any
            // inventory has arrived.
            return _products.Find(p => p.productId == sku);
        }

        protected virtual void BillingSupportedEvent()
        {
            GoogleIAB.queryInventory(Skus);
        }

        protected virtual void BillingNotSupportedEvent(string error)
        {
            Debug.Log("Billing not supported: " + error);
            // Stays set until a later inventory query succeeds.
            FailedRequestProducts = true;
            _restoring = false;
            InUse = false;
        }

        protected virtual void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            // A null sku list becomes empty, so GetProduct never searches null.
            _products = skus ?? new List<GoogleSkuInfo>();
            HasRecievedProducts = true;
            FailedRequestProducts = false;
            InUse = false;

            // The null check sits in the loop condition, so a null purchase list just restores
            // nothing.
            for (int i = 0; purchases != null && i < purchases.Count; i++)
            {
                RestoredProduct(purchases[i]);
            }

            if (_restoring)
            {
                _restoring = false;

                if (AutoDisableOnRestored)
                {
                    // Disabling runs OnDisable, which drops every plugin subscription.
                    SetActive(false);
                }
            }
        }

        protected virtual void RestoredProduct(GooglePurchase purchase)
        {
        }

        protected virtual void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
        {
        }

        /// <summary>
        /// Overrides should call the base, or InUse stays true after a purchase.
        /// </summary>
        protected virtual void PurchaseSucceededEvent(GooglePurchase purchase)
        {
            InUse = false;
        }

        /// <summary>
        /// Drops the response code, so overrides of PurchaseFailedEvent get only the error text.
        /// </summary>
        private void OnPurchaseFailed(string error, int response)
        {
            PurchaseFailedEvent(error);
        }

        protected virtual void PurchaseFailedEvent(string error)
        {
            Debug.Log("Purchase failed: " + error);
            InUse = false;
        }
    }
}
