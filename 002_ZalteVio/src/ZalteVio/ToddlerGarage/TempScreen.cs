/*
 * A screen that handles a click by activating the listed object whose name matches the clicked
 * control's name, then deactivating itself. Text submit and scroll snap events throw.
 */
using UnityEngine;
using System.Collections.Generic;
using Rapid.Input;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using Rapid.Unity.Behaviours;

namespace ZalteVio.ToddlerGarage {
	public class TempScreen : MonoExtended, IGuiEventReciever {

		public List<GameObject> Objects;
		
		#region IGuiEventReceiver implementation
		public void OnClick (IGuiClickable sender, WorldPointer pointer)
		{
			GameObject obj = Objects.Find(delegate (GameObject g) {
				return g.name == sender.Name;
			});
			
			obj.SetActive(true);
			
			SetActive(false);
		}

		public void OnSubmit (TextInput sender)
		{
			throw new System.NotImplementedException ();
		}

		public void OnSnap (ScrollList sender)
		{
			throw new System.NotImplementedException ();
		}
		#endregion
	}
}
