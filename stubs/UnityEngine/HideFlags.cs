// Stand-in for the Unity engine (UnityEngine): HideFlags. Only the values the project's code names.
using System;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSave = 4,
		HideAndDontSave = 13,
	}
}
