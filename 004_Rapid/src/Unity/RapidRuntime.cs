/*
 * A scene component that sets up and drives the library's global services. Initialize installs a
 * new global clock and, if enabled, the camera manager and pixel transformations. Update and
 * FixedUpdate push Unity's time scale and fixed delta into that clock and tick it. The static
 * Dispose tears all the shared services down and runs on disable, destroy and quit, while OnEnable
 * sets them up again. Update also detects a second ticker through jumps in the clock's frame count
 * and destroys its own game object.
 */
using System;

using Rapid;
using Rapid.Collections;
using Rapid.Sprites;
using Rapid.Unity;

using UnityEngine;

namespace Rapid.Unity
{
	[AddComponentMenu("Rapid/Managers/Runtime")]
	public sealed class RapidRuntime : MonoBehaviour
	{
		public 		   bool UsePixelTransformator 	= true;
		public 		   bool UseCameraManager	  	= true;
		public 		   bool UseUtcTime				= true;
		
		/// <summary>
		/// Reuses an existing instance in the scene if there is one; otherwise it attaches the
		/// component to a game object named "[Runtime]" or "[_Runtime_]", creating "[Runtime]" if
		/// neither exists.
		/// </summary>
		public static void Create()
		{
			Type            type    = typeof(RapidRuntime);
			UnityEngine.Object   	obj     = UnityEngine.Object.FindObjectOfType(type);
			if (obj != null)
			{
				(obj as RapidRuntime).Initialize();
				return;
			}
			
			GameObject      go      = GameObject.Find("[Runtime]") ?? GameObject.Find("[_Runtime_]");
			if (go == null)
				go = new GameObject("[Runtime]");
			
			RapidRuntime    app     = go.GetOrAddComponent<RapidRuntime>();
			
			app.Initialize();
		}

		/// <summary>
		/// Clears or disposes every static service the library keeps, so nothing set up by
		/// Initialize or loaded afterwards stays reachable through the static accessors.
		/// </summary>
		public static void Dispose()
		{
            RTime.Clock                     = null;
            Rapid.Input.InputManager.Dispose();
            Rapid.Network.NetworkExtensions.TransferStream       = null;
            CameraManager.Dispose();
            PixelTransformations.Dispose();
			UnityRandomizer.Dispose();
		    SpriteDatabase.Dispose();
            SpriteCollector.Dispose();
		    PoolCollector.Current               = null;
		    ResourceCollector.Dispose();
		}
		
		void     Awake               ()
		{
			Initialize();
		}
		
		void     OnEnable            ()
		{
			Initialize();
		}
		
		/// <summary>
		/// Disabling the component tears down all global services; OnEnable builds the clock and
		/// managers again.
		/// </summary>
		void     OnDisable           ()
		{
            Dispose();
		}

        void     OnDestroy           ()
		{
            Dispose();
		}
		
		void     OnApplicationQuit   ()
		{
            Dispose();
		}
		
		void     Initialize          ()
		{
			// Each call replaces the global clock with a new one, discarding the previous clock's
			// counts.
			RTime.Clock = new Clock(UseUtcTime, true);
			
			if(UseCameraManager)
				CameraManager.Initialize            ();
			
			if(UsePixelTransformator)
				PixelTransformations.Initialize     ();
		}
		
		/// <summary>
		/// Frame count seen on the previous Update; -1 until the first tick.
		/// </summary>
		int 	_lastTick 			= -1;
		
		void     Update  ()
		{
            // Recreates the clock if Dispose cleared it while this component keeps running.
            if (RTime.Clock == null)
                RTime.Clock = new Clock(UseUtcTime, true);

			float 		   scale = UnityEngine.Time.timeScale;
            RTime.Clock.TimeScale = scale;
            RTime.Clock.FrameTick();
            int            count = RTime.Clock.FrameCount;
			
			// The clock ticks once per Update here, so a jump of more than one means something
			// else ticked it too: _lastTick 10 followed by a count of 12 triggers removal. A
			// _lastTick of 0 or less skips the check.
			if (count - _lastTick > 1 && _lastTick > 0)
			{
				Debug.LogWarning("There appears two be two RapidRuntime objects in the scene, or somebody is tampering with the global clock (RTime.Clock)\n" +
				                 "Removing self \"" + name + "\".");
				GameObject.Destroy(this.gameObject);
			}
			_lastTick = count;
			
			if(UsePixelTransformator)
				PixelTransformations.Current.Update ();			
		}
		
		void     FixedUpdate    ()
		{
            if (RTime.Clock == null)
                RTime.Clock = new Clock(UseUtcTime, true);

			float 		  fdelta = UnityEngine.Time.fixedDeltaTime;
            // The fixed delta is copied on every fixed step, so changes to Unity's fixed timestep
            // reach the clock.
            RTime.Clock.FixedDelta = fdelta;
            RTime.Clock.FixedFrameTick();
		}
	}
}
