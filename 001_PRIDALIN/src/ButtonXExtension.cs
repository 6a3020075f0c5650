/*
 * Turns mouse presses on colliders into calls on the caller's methods, found by reflection from
 * the collider's name. ProcessInput runs each frame: a press raycasts from cam, remembers the
 * collider and calls the touch-down handler; a release calls the click handler only when its ray
 * hits that same collider again. The state is static, so one press is tracked at a time across all
 * callers.
 */
using UnityEngine;
using System;
using System.Reflection;

namespace PRIDALIN
{
	/// <summary>
	/// Buttons by name: pressing a collider calls the caller's Action_&lt;name&gt;_TouchDown, releasing on the same
	/// collider calls Action_&lt;name&gt;. A name ending in _number, e.g. card_2, calls Action_card_TouchDown(2) and
	/// Action_card(2) when no method carries the whole name.
	/// </summary>
	public static class ButtonXExtension
	{
		/// <summary>
		/// Set before each handler is invoked, so a handler can read where the ray hit.
		/// </summary>
		public static RaycastHit lastHitInfo;

		static Collider pressedCollider;
		static AudioClip clickSound;
		static float clickVolume;

		public static void SetButtonClickSound(AudioClip clip, float volume)
		{
			clickSound = clip;
			clickVolume = volume;
		}

		public static void ProcessInput(this MonoBehaviour caller, Camera cam)
		{
			RaycastHit hit;
			if(InputX.GetMouseButtonDown(0))
			{
				pressedCollider = null;
				if(Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
				{
					lastHitInfo = hit;
					pressedCollider = hit.collider;
					object[] args, clickArgs;
					MethodInfo touchDown = Find(caller, hit.collider.name, "_TouchDown", out args);
					// The sound plays on press when either handler exists, so a button with only a
					// click handler still sounds when touched.
					if((touchDown != null || Find(caller, hit.collider.name, "", out clickArgs) != null) && clickSound)
					{
						SoundPlayer.Play2DSound(clickSound, clickVolume);
					}
					if(touchDown != null)
					{
						touchDown.Invoke(caller, args);
					}
				}
			}
			else if(InputX.GetMouseButtonUp(0) && pressedCollider)
			{
				Collider pressed = pressedCollider;
				pressedCollider = null;
				if(Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit) && hit.collider == pressed)
				{
					lastHitInfo = hit;
					object[] args;
					MethodInfo click = Find(caller, hit.collider.name, "", out args);
					if(click != null)
					{
						click.Invoke(caller, args);
					}
				}
			}
		}

		static MethodInfo Find(MonoBehaviour caller, string objectName, string suffix, out object[] args)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			args = null;
			MethodInfo method = caller.GetType().GetMethod("Action_" + objectName + suffix, flags, null, Type.EmptyTypes, null);
			int cut = objectName.LastIndexOf('_');
			int index;
			// For card_2 the cut is at 4 and "2" parses, so Action_card taking one int is looked
			// up; cut > 0 leaves a name starting with '_' unsplit.
			if(method == null && cut > 0 && int.TryParse(objectName.Substring(cut + 1), out index))
			{
				method = caller.GetType().GetMethod("Action_" + objectName.Substring(0, cut) + suffix, flags, null, new Type[] { typeof(int) }, null);
				args = new object[] { index };
			}
			return method;
		}
	}
}
