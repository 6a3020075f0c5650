using System.Collections.Generic;
using Rapid;
using Rapid.Input;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using UnityEngine;

namespace ZalteVio.ToddlerGarage
{
	/// <summary>
	/// Entry point of the toddler garage app. Hands the pointers to the GUI controls and then to the screen
	/// that is shown: the main menu (garage doors), the garage with its driver, or the content menu's game.
	/// </summary>
	public class ToddlerGarageApp : MonoExtended, IPointerHandler
	{
		public enum AppScreen
		{
			MainMenu,
			Garage
		}

		private const string UnlockedPrefId = "UnlockedAll";

		public static ToddlerGarageApp Instance = null;

		public static bool IsPurchased
		{
			get { return PlayerPrefs.HasKey(UnlockedPrefId) && PlayerPrefs.GetInt(UnlockedPrefId) > 1; }
		}

		public GarageScreen GarageScreen;

		public AppScreen CurrentScreen { get; set; }

		public bool Locked
		{
			get { return !IsPurchased; }
		}

		public float BounceSpeed = 1f;

		private Transform _animateElement;
		private float _animElemTimer;

		private Transform _bounceScale;
		private ScrollList _bounceList;
		private float _bounceScaleTimer;

		private List<WorldPointer> _pointers;

		protected override void Awake()
		{
			base.Awake();
			Instance = this;
			CurrentScreen = AppScreen.MainMenu;
		}

		public static void ShowLockedPopup()
		{
			PopupDialog.ShowPopup(LanguageDatabase.GetText("LockedItemsNeedsPurchase"), 4f, true);
		}

		public void AnimateButton(Transform t)
		{
			if (_animateElement != null)
				_animateElement.localScale = Vector3.one;

			_animateElement = t;
			_animElemTimer = 0f;
		}

		public void AnimateScrollSnap(Transform t, ScrollList list)
		{
			if (_bounceScale != null)
				_bounceScale.localScale = Vector3.one;

			_bounceScale = t;
			_bounceList = list;
			_bounceScaleTimer = 0f;
		}

		private void Update()
		{
			if (_bounceScale != null)
			{
				if (_bounceList.IsDragging || Mathr.SeekLinear(ref _bounceScaleTimer, 1f, BounceSpeed * RTime.SmoothDelta))
				{
					_bounceScaleTimer = 0f;
					_bounceScale.localScale = Vector3.one;
					_bounceScale = null;
				}
				else
				{
					float s = EaseMath.Punch(_bounceScaleTimer, 1f);
					_bounceScale.localScale = new Vector3(1f + s * 0.3f, 1f + s * 0.1f, 1f);
				}
			}

			if (_animateElement != null)
			{
				if (Mathr.SeekLinear(ref _animElemTimer, 1f, BounceSpeed * 1.5f * RTime.SmoothDelta))
				{
					_animElemTimer = 0f;
					_animateElement.localScale = Vector3.one;
					_animateElement = null;
				}
				else
				{
					float s = EaseMath.Punch(_animElemTimer, 1f);
					_animateElement.localScale = new Vector3(1f + s * 0.3f, 1f + s * 0.1f, 1f);
				}
			}
		}

		/// <summary>
		/// The handler below the GUI for the shown screen: none on the main menu; in the garage the content
		/// menu while it runs a game, else the driver while driving, else the garage builder.
		/// </summary>
		private IPointerHandler ScreenHandler
		{
			get
			{
				if (CurrentScreen != AppScreen.Garage)
					return null;

				if (GarageScreen.ContentMenu != null && GarageScreen.ContentMenu.GameActive)
					return GarageScreen.ContentMenu;

				if (GarageScreen.Driver != null && GarageScreen.Driver.CanReceivePointers)
					return GarageScreen.Driver;

				return GarageScreen.CanReceivePointers ? GarageScreen : null;
			}
		}

		public bool CanReceivePointers
		{
			get { return true; }
		}

		public bool AssignPointer(InputPointer pointer)
		{
			Camera[] cams = CameraManager.Current.AllCameras;
			_pointers = _pointers ?? new List<WorldPointer>(cams.Length);
			_pointers.Clear();
			for (int i = 0; i < cams.Length; i++)
			{
				_pointers.Add(new WorldPointer(pointer, cams[i]));
			}

			if (Control.AssignPointer(_pointers, Application.isEditor))
			{
				pointer.State = ActionState.Occupied;
				return true;
			}

			IPointerHandler handler = ScreenHandler;
			return handler != null && handler.AssignPointer(pointer);
		}

		public void ReleasePointer(InputPointer pointer)
		{
			IPointerHandler handler = ScreenHandler;
			if (handler != null)
				handler.ReleasePointer(pointer);
		}
	}
}
