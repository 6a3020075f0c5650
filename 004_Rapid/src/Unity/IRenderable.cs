/*
 * Object with a Unity renderer, a visibility flag and a render toggle.
 */
using UnityEngine;

namespace Rapid.Unity
{
	public interface IRenderable : IObject
	{
		bool IsVisible {get;}
		bool RenderEnabled {get;set;}
		Renderer renderer {get;}
	}
}
