/*
 * On iOS and Android, text comes from a TouchScreenKeyboard that Select opens and UpdateInput
 * polls each LateUpdate; other platforms use the base keyboard-string path. Keyboard text is
 * copied in through OnTextChanged. A trailing newline on single-line input, or the keyboard
 * finishing with AutoSubmitOnDone set, triggers OnSubmit. A submit of non-whitespace text drops
 * the keyboard.
 */
using UnityEngine;

namespace Rapid.Unity.Gui
{
	[AddComponentMenu("Rapid/Gui/Text Input Touch")]
	public class TextInputTouch : TextInput
	{
		public static bool IsTouch 
		{ 
			get 
			{
				RuntimePlatform rtp = UnityEngine.Application.platform;
				return rtp == RuntimePlatform.IPhonePlayer || rtp == RuntimePlatform.Android;
			} 
		}
		
		private TouchScreenKeyboard _keyboard;
		public TouchScreenKeyboardType KeyboardType;
		
		public bool AutoCorrection;
		public bool Alert;
		public bool HideKeyboardInput;
		
		public Transform FollowKeyboardAnchor;
		
		public override void UpdateInput()
		{
			if(IsTouch)
			{
				if(!_focused) return;
				
				if(UnityEngine.Application.isEditor)
				{
					UpdateText();
				}
				else
				{
					UpdateTextTouch();
				}
			}
			else
			{
				base.UpdateInput();	
			}
		}
		
		private void UpdateTextTouch()
		{
			if(_keyboard == null) return;
			
			if(FollowKeyboardAnchor != null)
			{
				// Moves the anchor's local y to the world height of the keyboard's top edge.
				Rect area = TouchScreenKeyboard.area;
				float worldY = PixelTransformations.Current.GetWorldFromScreenAnchor(TextAnchor.LowerCenter, 
					new Vector2(0f, area.yMax), Layer).y;
			
				Vector3 anchor = FollowKeyboardAnchor.localPosition;
				anchor.y = worldY;
				FollowKeyboardAnchor.localPosition = anchor;
			}
			

			if(TouchScreenKeyboard.visible || _keyboard.active || !_keyboard.done)
			{
				if(_text != _keyboard.text)
				{
					// A newline ending the previously copied text submits single-line input before
					// the new keyboard text is taken.
					if(_text.Length > 0 && _text[_text.Length - 1] == '\n')
					{
						if(!MultiLine)
						{
							OnSubmit();
						}
					}
					// OnSubmit above may have set _keyboard to null.
					if(_keyboard != null)
						OnTextChanged(_keyboard.text);
				}
			}
			else if(_keyboard.done)
			{
				if(AutoSubmitOnDone)
				{
					OnTextChanged(_keyboard.text);
					OnSubmit();
				}
			}
		}
		
		public override void Select()
		{
			if(IsTouch)
			{
				TouchScreenKeyboard.hideInput = HideKeyboardInput;
				// Opens the keyboard even when base.Select returns early because the field is
				// already focused.
				_keyboard = TouchScreenKeyboard.Open(_text, KeyboardType, AutoCorrection, MultiLine, Password, Alert, PlaceHolderText);
			}
			base.Select();
		}
		
		public override void OnSubmit()
		{
			if(_text.IsCompleteWhiteSpace())
			{
				if(Debug.isDebugBuild)
					Debug.Log(this.name + " nothing to submit");
					
				return;
			}
		
			if(IsTouch)
			{
				// Clears and drops the keyboard, so polling stops until the next Select.
				if(_keyboard != null)
					_keyboard.text = "";
				
				_keyboard = null;
			}
			base.OnSubmit();
		}
	}
}
