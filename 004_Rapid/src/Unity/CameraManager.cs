using System;
using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// Shared access to the scene's cameras, front-most (highest depth) first.
	/// </summary>
	public class CameraManager
	{
		public static CameraManager Current { get; private set; }

		public static void Initialize()
		{
			Current = new CameraManager();
		}

		public static void Dispose()
		{
			Current = null;
		}

		public Camera[] AllCameras
		{
			get
			{
				Camera[] cameras = Camera.allCameras;
				Array.Sort(cameras, (a, b) => b.depth.CompareTo(a.depth));
				return cameras;
			}
		}
	}
}
