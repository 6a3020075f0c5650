/*
 * Unity store component that forwards new and restored Google purchases to whichever app singleton
 * is present, and reads purchase state from the app.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace ZalteVio.WelvoRia
{
    public class WelvoRiaStore : StoreBase
    {
        /// <summary>
        /// Assigned in Awake, so it stays null until this component has awoken.
        /// </summary>
        public static WelvoRiaStore Instance = null;

        public override bool IsPurchased
        {
            get { return WelvoRiaApp.IsPurchased; }
        }

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        protected override void PurchaseSucceededEvent(GooglePurchase purchase)
        {
            base.PurchaseSucceededEvent(purchase);
            // Falls back to the Sprak app when no WelvoRiaApp instance exists; false marks a new
            // purchase.
            if (WelvoRiaApp.Instance != null) WelvoRiaApp.Instance.OnPurchased(purchase.productId, false);
            else WelvoRiaAppSprak.Instance.OnPurchased(purchase.productId, false);
        }

        protected override void RestoredProduct(GooglePurchase purchase)
        {
            base.RestoredProduct(purchase);
            // Here true marks a restored purchase.
            if (WelvoRiaApp.Instance != null) WelvoRiaApp.Instance.OnPurchased(purchase.productId, true);
            else WelvoRiaAppSprak.Instance.OnPurchased(purchase.productId, true);
        }
    }
}
