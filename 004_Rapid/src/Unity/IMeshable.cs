/*
 * Anything that exposes a Unity Mesh.
 */
using UnityEngine;

namespace Rapid.Unity
{
	public interface IMeshable
	{
		Mesh Mesh {get;}
	}
}
