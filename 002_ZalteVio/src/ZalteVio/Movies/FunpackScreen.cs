using UnityEngine;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;

namespace ZalteVio.Movies
{
	/// <summary>
	/// Shows off the products that can be purchased.
	/// Has the option to purchase the particular screen.
	/// </summary>
	public class FunpackScreen : MonoExtended, IGuiEventReciever
	{
		// Singleton
		public static FunpackScreen Instance = null;
		
		public FunpackScreenPage Single, All;
		public TextMesh Title, PurchaseText, IncludesText;

		// Info for each pack
		public Funpack[] Funpacks;
		
		// Actives the whole screen
		public GameObject Root;
		
		// Current index we're looking at
		private int _currentIndex;
		
		private bool _probing;

		/// <summary>
		/// Gets a value indicating whether that at least one product was purchased.
		/// </summary>
		/// <value><c>true</c> if this instance has one product purchased; otherwise, <c>false</c>.</value>
		public bool HasUnlockedAnyProduct
		{
			get
			{
				for(int i = 0; i < Funpacks.Length; i++)
				{
					Funpack fp = Funpacks[i];
					
					if(fp.IsPurchased)
					{
						return true;
					}
				}
				return false;
			}
		}
		
		/// <summary>
		/// Gets the current pack we're looking at
		/// </summary>
		/// <value>The current pack.</value>
		public Funpack CurrentPack
		{
			get { return Funpacks[_currentIndex]; }
		}

		/// <summary>
		/// Gets the funpack by its product ID.
		/// </summary>
		/// <returns>The funpack.</returns>
		/// <param name="productId">Product identifier.</param>
		public Funpack GetFunpack(string productId)
		{
			for(int i = 0; i < Funpacks.Length; i++)
			{
				Funpack fp =Funpacks[i];
				if(fp.AndroidSkuId == productId)
				{
					return fp;
				}
			}
			
			return null;
		}

		public StoreStartScreen StartScreen;

		// The button to scale when we add new icons
		public Scale9AutoSize PurchaseButtonScaler;

		public override void SetActive (bool active)
		{
			base.SetActive (active);
			Root.SetActive(active);
		}

		protected override void Awake ()
		{
			base.Awake ();
			
			Instance = this;
			
			SetActive(false);
		}
		
		/// <summary>
		/// Show the menu.
		/// </summary>
		/// <param name="index">Index.</param>
		public void Show(int index)
		{
			_currentIndex = index;
			
			// Set the text of the title
			bool isBundle;
			TextEntry title = Funpack.GetTitle(index, out isBundle);
			
			IncludesText.text = Funpacks[index].GetDescription().Content;
			
			Title.characterSize = 12 * title.Scale;
			
			// Single packs show a one-based number after the title, such as index 0 becoming
			// "Funpack 1".
			Title.text = Funpacks[index].IsBundle ? title.Content : title.Content + " " + (_currentIndex + 1);
			PurchaseText.text = string.Empty;
			
			// Refresh the screen representation
			RefreshScreen();
			
			// Actives the screen
			SetActive(true);
			
			// probe the store for sekrits
			_probing = true;
			// After two seconds the price is filled in from whatever the store has, even if
			// probing has not finished.
			StartCoroutine(RecievedProduct());
			
			if(_probing && !Application.isEditor)
			{
				// Start the popup loader
				PopupLoader.Show();
			}
		}
		
		System.Collections.IEnumerator RecievedProduct()
		{
			yield return new WaitForSeconds(2);
			_probing = false;
			OnRecievedProduct();
		}

		/// <summary>
		/// Refreshs the buffet screen
		/// </summary>
		private void RefreshScreen()
		{
			// Update the title info
			Funpack fp= CurrentPack;
			fp.Title = Title.text;
			// Only the last pack in the array uses the bundle page, which is a different test from
			// the one used for the title.
			bool isBundle = _currentIndex >= Funpacks.Length -1;


			// Grab the buffet screen to modify.
			FunpackScreenPage page = isBundle ? All : Single;

			// actives pages
			Single.SetActive(!isBundle);
			All.SetActive(isBundle);
			
			// active the game icon. could customize this based on the game
			if(isBundle)
			{
				
			}
			
			else
			{
				// Set art and text
				string number = (_currentIndex + 1).ToString("00");

				Single.PackIcons[0].SetType("Fun_Pac_" + number);
				
				Single.GameIcons[0].SetType(fp.GameSprite);
				
				Single.GameTitles[0].text = LanguageDatabase.GetText(fp.GameTitle);
			}
			
			// Set all movies that should be active
			for(int i = 0; i < page.MovieIcons.Length; i++)
			{
				// Deactivate
				if(i >= fp.MovieIds.Length)
				{
					page.MovieIcons[i].SetActive(false);
				}
				
				// get value
				else
				{
					string movieId = fp.MovieIds[i];

					// Enable
					page.MovieIcons[i].SetActive(true);
					
					// Set the sprite
					page.MovieIcons[i].SetType(movieId);
					if(!isBundle)
					{
						page.MovieTitles[i].text = LanguageDatabase.GetText(movieId);
					}
				}
			}
		}

		private void Update()
		{
			if(_probing)
			{
				if(ProbeState())
				{
					_probing = false;
					PopupLoader.Hide();
				}
			}
		}

		/// <summary>
		/// Aborts the purchase.
		/// </summary>
		public void AbortPurchase()
		{
			_probing = false;
			MovieStore.Instance.AbortPurchase();
		}
		
		/// <summary>
		/// Are we ready to purchase
		/// </summary>
		/// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
		public bool IsReady
		{
			get
			{
				return MovieStore.Instance.HasRecievedProducts && !MovieStore.Instance.FailedRequestProducts;
			}
		}
		
		/// <summary>
		/// Check if we're ready to purchase or not.
		/// </summary>
		
		private bool ProbeState()
		{
			// Success and failure both end the probe; a failed request leaves the price text
			// empty.
			if(MovieStore.Instance.HasRecievedProducts)
			{
				OnRecievedProduct();
				return true;
			}
			
			if(MovieStore.Instance.FailedRequestProducts)
			{
				OnRecievedProduct();
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Updates the funpack title and spritesheet.
		/// </summary>
		private void OnRecievedProduct()
		{
			// Set the title and cost!
			GoogleSkuInfo product = MovieStore.Instance.GetProduct(CurrentPack.AndroidSkuId);
			
			// With no store entry for this SKU the purchase text stays empty.
			if(product == null)
			{
				return;
			}
			
			PurchaseText.text = LanguageDatabase.GetText("Purchase") + " " + product.price;
			PurchaseButtonScaler.Rescale();
		}

		/// <summary>
		/// Purchase this funpack
		/// </summary>
		private void Purchase()
		{
			// AdHoc builds unlock straight away, without the store or the readiness check.
			if(MovieApp.Instance.AdHoc)
			{
				// Debug purchase
				CurrentPack.OnPurchased();
				
				// Get the thing
				string title = CurrentPack.Title;

				// Kill the loader
				PopupLoader.Hide();
				
				// Show the popup
				PopupDialog.ShowPopup(LanguageDatabase.GetText("PurchaseSuccess") + ": " + title, 3);
				
				StartScreen.OnEnable();
				return;
			}

			// No purchase is sent until the product list has arrived without failure.
			if(!IsReady)
			{
				return;
			}
			
			MovieStore.Instance.Purchase(CurrentPack.AndroidSkuId);
			
			// Show the loader
			PopupLoader.Show();
			
			MovieApp.Instance.BeginPurchase();
		}

		public void OnClick (IGuiClickable sender, WorldPointer pointer)
		{
			// Clicks are blocked while probing, except in the editor, where no loader is shown.
			if(_probing && !Application.isEditor)
			{
				return;
			}
			
			string name = sender.Name.ToLower();
			
			// Animate a generic button
			MovieApp.Instance.AnimateButton( ((Control)sender).transform );
			
			if(name == "purchase")
			{
				// A purchase only goes ahead after the parental check returns a correct code.
				ParentLockedPopup.Show(delegate(bool codeCorrect) {
					if(!codeCorrect)
						return;
					
					Purchase();
				});
				return;
			}
			
			Debug.LogWarning("No reciever");
		}
		
		public void OnSubmit (TextInput sender)
		{
		}

		public void OnSnap (ScrollList sender)
		{
		}
	}
}
