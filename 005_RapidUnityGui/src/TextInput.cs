/*
 * Text field that appends keyboard characters from UnityEngine.Input each LateUpdate while it is
 * focused. Selecting it through input sets focus and records it as Control.LastSelectedControl.
 * Enter on a single line, or a direct call, runs OnSubmit, which can save to PlayerPrefs, notify
 * the receiver, clear the text and drop focus. Every change goes through OnTextChanged, so the
 * placeholder and password mask stay current.
 */
using UnityEngine;
using Rapid;
using Rapid.Input;
using Rapid.Xml;

namespace Rapid.Unity.Gui
{
	[AddComponentMenu("Rapid/Gui/Text Input")]
	public class TextInput : Control, ISelectable
	{
		protected string _text = "";
		protected string _displayText = "";
		
		protected bool _focused;
		
		/// <summary>
		/// Use the password character to mask the displayed text.
		/// </summary>
		public bool Password;
		public string PasswordCharacter = "*";
		
		/// <summary>
		/// Automatically submit the result when submit (break) is pressed.
		/// </summary>
		public bool AutoSubmitOnDone = true;
		
		public string PlaceHolderText = "";
		
		public bool AutoClearOnSubmit;
		public bool LoseFocusOnSubmit;
		public bool MultiLine;
		
		public bool UsePlayerPref;
		public string PlayerPrefID = "inputtext";
		
		/// <summary>
		/// Repeats charType len times: 3 and "*" give "***".
		/// </summary>
		public static string BuildPasswordString(int len, string charType)
		{
			string o = "";
			for(int i=0; i<len; i++)
			{
				o += charType;	
			}
			return o;
		}
		
		#region Properties	
		public bool Selected { get { return _focused; } }
		public string Text { get { return _text; } }
		public string DisplayText { get { return _displayText; } }
		#endregion

		#region MonoBehaviour
		protected virtual void Start()
		{
			if(UsePlayerPref)
			{
				LoadPref();
			}
		}
		
		protected virtual void LateUpdate()
		{
			UpdateInput();
		}
		#endregion


		public virtual void UpdateInput()
		{
			if(!_focused) return;
			UpdateText();
		}
		
		protected void UpdateText()
		{
			string keyInput = UnityEngine.Input.inputString;
			// Any characters this frame count as a change, except a backspace on empty text, which
			// clears the flag.
			bool hasChanged = keyInput.Length > 0;
			
			foreach (char key in keyInput)
			{
				if (key == '\b')
				{
					if(_text.Length > 0)
					{
						_text = _text.Substring(0, _text.Length - 1);
					}
					else
					{
						hasChanged = false;
					}
				}
				else if(key == '\n')
				{
					if(MultiLine)
					{
						_text += key;
					}
					else
					{
						// Single-line Enter submits and stops reading this frame's remaining
						// characters, skipping OnTextChanged.
						OnSubmit();
						return;
					}
				}
				else
				{
					_text += key;
				}
			}
			
			if(hasChanged)
			{
				OnTextChanged(_text);
			}
		}

		public override void OnInput ()
		{
			base.OnInput ();
			
			Select();
		}
		
		public void ClearText()
		{
			OnTextChanged("");
		}
		

		public virtual void Select()
		{
			if(_focused) return;
		
			Control.LastSelectedControl = this;
			_focused = true;
			// Refreshes the display so the placeholder gives way to the focused text, even when
			// empty.
			OnTextChanged(_text);
		}

		public virtual void Deselect()
		{
			if(!_focused) return;
			
			if(Control.LastSelectedControl == this)
			{
				Control.LastSelectedControl = null;
			}
			_focused = false;
			
			OnTextChanged(_text);
		}
		
		public virtual void OnTextChanged(string newText)
		{
			_text = newText;
			// Placeholder only for empty, unfocused text; otherwise the text or a mask of equal
			// length.
			_displayText = (_text.Length <= 0 && !_focused) ? PlaceHolderText : 
				(Password ? BuildPasswordString (_text.Length, PasswordCharacter) : _text);
		}
		
		public virtual void OnSubmit()
		{
			// Whitespace-only text is not saved, reported or cleared.
			if(_text.IsCompleteWhiteSpace())
			{
				if(Debug.isDebugBuild)
					Debug.Log(this.name + " nothing to submit");
					
				return;
			}
			else
			{
				if(Debug.isDebugBuild)
					Debug.Log(this.name + " submit " + (Password ? BuildPasswordString(_text.Length, PasswordCharacter) : _text));
			}
			
			if(UsePlayerPref)
			{
				SavePref();
			}
			
			// The receiver runs before clearing, so it can still read Text.
			if(_reciever != null)
			{
				_reciever.OnSubmit(this);
			}
			
			if(AutoClearOnSubmit)
			{
				ClearText();
			}
			if(LoseFocusOnSubmit)
			{
				Deselect();
			}
		}
		
		public void LoadPref()
		{
			// The current text is the fallback when nothing is stored under PlayerPrefID.
			OnTextChanged(PlayerPrefs.GetString(PlayerPrefID, _text));	
		}
		
		public void SavePref()
		{
			PlayerPrefs.SetString(PlayerPrefID, _text);	
		}
		
		public void ClearPref()
		{
			PlayerPrefs.DeleteKey(PlayerPrefID);
		}
		
	}
}
