/*
 * Connects the shared store base to the book app. It reports the unlock state from `BookApp`,
 * shows the first product's price on the purchase text, and passes completed purchases to
 * `BookApp.OnPurchased`, loudly for purchases and silently for restores. The static `Instance` is
 * set in Awake.
 */
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Gui;

namespace ZalteVio.Books
{
	public class BookStore : StoreBase
	{
		public static BookStore Instance = null;

		public override bool IsPurchased
		{
			get
			{
				return BookApp.IsPurchased;
			}
		}

		protected override void Awake ()
		{
			base.Awake();

			Instance = this;
		}

		protected override void QueryInventorySucceededEvent (System.Collections.Generic.List<GooglePurchase> purchases, System.Collections.Generic.List<GoogleSkuInfo> skus)
		{
			// An empty or null product list leaves the purchase text as it was. Otherwise the
			// first product's price is shown.
			if (skus == null || skus.Count <= 0)
			{
			}
			else
			{
				GoogleSkuInfo good = skus[0];
				BookApp.Instance.PurchaseText.text = good.price;
			}


			base.QueryInventorySucceededEvent(purchases, skus);
		}

		protected override void PurchaseSucceededEvent (GooglePurchase purchase)
		{
			base.PurchaseSucceededEvent (purchase);

			BookApp.Instance.OnPurchased(purchase.productId, false);
		}

		protected override void RestoredProduct (GooglePurchase purchase)
		{
			base.RestoredProduct (purchase);

			BookApp.Instance.OnPurchased(purchase.productId, true);
		}
	}
}
