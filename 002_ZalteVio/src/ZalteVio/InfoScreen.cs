/*
 * An info panel with two tab pages and buttons that open store or web links, optionally behind a
 * parental code prompt. Show plays the intro and limits pointer hits to the GuiLayer2 layer. Hide
 * restores the hit mask, plays the animation backwards and re-enables Update, which deactivates
 * the panel when the animation ends. OnClick dispatches on the clicked control's name.
 */
using Rapid.Unity.Behaviours;
using UnityEngine;

using Rapid.Unity.Gui;
using Rapid.Unity;
using Rapid.Unity.Localization;

namespace ZalteVio
{
	public class InfoScreen : MonoExtended, IGuiEventReciever
	{
		public EaseAnimator2 Animator;
		public ColorTweener Fader;

		public Transform Hint;

		public Transform AppsElement;
		public Transform InfoElement;

		public GameObject AppsPage;
		public GameObject InfoPage;

		public bool ChildLockOnApps;
		public bool ChildLockOnLinks;

		public void Show()
		{
	 		_hide = false; 
			// Update stays off while the panel is visible, so it cannot deactivate the panel
			// during the intro.
			enabled = false;
			SetActive(true);
			Animator.Play(0, false);
			Animator.DisableWhenDone = false;
			if (Fader != null)
				Fader.In();

			// Only GuiLayer2 stays hittable, so controls behind the panel ignore input until Hide
			// sets the mask back to -1, which covers all layers.
			Control.HitMask = Rapid.Mask.SetFlagAt(0, LayerMask.NameToLayer("GuiLayer2"), true);
		}

		public void Hide()
		{
			Control.HitMask = -1;

			Animator.Play(0, true);
			if (Fader != null)
				Fader.Out();
			enabled = true;
			_hide = true;
		}

		private bool _hide;

		private void Update()
		{
			if(_hide && !Animator.IsPlaying)
			{
				_hide = false;
				SetActive(false);
			}
		}

		/// <summary>
		/// Picks the URL by platform: the first for the iPhone player and the macOS editor, the
		/// second for Android, and the third otherwise. With ChildLockOnApps set, the URL opens
		/// only after the parental popup reports a correct code.
		/// </summary>
		private void OpenLink(string iosUrl, string androidUrl, string othersUrl)
		{
			if (ChildLockOnApps)
			{
				ParentLockedPopup.Show(
					delegate(bool codeCorrect)
					{
						if (!codeCorrect) return;

						if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
						{
							Application.OpenURL(iosUrl);
						}
						else if (Application.platform == RuntimePlatform.Android)
						{
							Application.OpenURL(androidUrl);
						}
						else
						{
							Application.OpenURL(othersUrl);
						}
					});
			}
			else
			{
				if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
				{
					Application.OpenURL(iosUrl);
				}
				else if (Application.platform == RuntimePlatform.Android)
				{
					Application.OpenURL(androidUrl);
				}
				else
				{
					Application.OpenURL(othersUrl);
				}
			}
		}

		public void OnClick(IGuiClickable sender, WorldPointer pointer)
		{
			switch (sender.Name)
			{
				case "btn_close":
					Hide();
					break;

				case "btn_apps":
					// The hint marker moves to the chosen tab's element, and only that tab's page
					// stays active.
					Hint.transform.position = AppsElement.transform.position;
					AppsPage.SetActive(true);
					InfoPage.SetActive(false);
					break;
				
				case "btn_info":
					Hint.transform.position = InfoElement.transform.position;
					AppsPage.SetActive(false);
					InfoPage.SetActive(true);
					break;

				case "movie_app":
					OpenLink("https://itunes.apple.com/app/id000000001/", "https://play.google.com/store/apps/details?id=com.example.HeroesMovie&hl=en", string.Empty);
					break;
				case "book_app":
					OpenLink("https://itunes.apple.com/app/id000000002/", "https://play.google.com/store/apps/details?id=com.example.HeroesBook&hl=en", string.Empty);
					break;
				case "baby_app":
					OpenLink("https://itunes.apple.com/app/id000000003?mt=8", "https://play.google.com/store/apps/details?id=com.example.HeroesBaby", string.Empty);
					break;
				case "garage_app":
					// Only an iOS link exists for this button. On other platforms a localized
					// notice appears instead, unless a popup is already open.
					if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
					{
						OpenLink("https://itunes.apple.com/app/id000000004", string.Empty, string.Empty);
					}

					else if (Application.platform == RuntimePlatform.Android)
					{
						if (PopupDialog.Instance.Active) return;
						PopupDialog.ShowPopup(LanguageDatabase.GetText("YetReleased"), 3.4f, false);
					}
					else
					{
						if (PopupDialog.Instance.Active) return;
						PopupDialog.ShowPopup(LanguageDatabase.GetText("YetReleased"), 3.4f, false);
					}
					break;
				default:
					// Names of the form "link:<url>" carry the URL itself, and the prefix is
					// stripped before the link opens.
					if (sender.Name.StartsWith("link"))
					{
						string link = sender.Name.Replace("link:", string.Empty);

						// For this one site, a language path segment is appended: "/se" when the
						// current language is Swedish and "/en" otherwise.
						if (link.EndsWith("www.studio.example"))
						{
							if (LanguageDatabase.CurrentLanguage.ToString().Equals("Swedish"))
							{
								link = link + "/se";
							}
							else
							{
								link = link + "/en";
							}
						}

						if (ChildLockOnLinks)
						{
							ParentLockedPopup.Show(
								delegate(bool codeCorrect)
								{
									if (!codeCorrect) return;
									Application.OpenURL(link);
								});
						}
						else
						{
							Application.OpenURL(link);
						}
					}
					else
						Debug.LogWarning("Uncaught event " + sender.Name);
					break;
			}
		}
		public void OnSubmit(TextInput sender)
		{
		}

		public void OnSnap(ScrollList sender)
		{
		}
	}
}
