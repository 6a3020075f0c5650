/*
 * Animates an orthographic camera's size and x/y position through one ZoomTween component per
 * camera, added on first use and reused afterwards. Each DoZoom restarts from wherever the camera
 * is at that moment; StopZoom only disables the tween, leaving the camera part of the way.
 */
using UnityEngine;

namespace PRIDALIN
{
	/// <summary>
	/// Zooms an orthographic camera: its size and its x/y position go to the targets over the given time; the camera keeps its depth.
	/// </summary>
	public static class PRIDALINZoomExtended
	{
		public static void DoZoom(this Camera cam, float size, Vector3 position, float time)
		{
			ZoomTween zoom = cam.GetComponent<ZoomTween>();
			if(!zoom)
			{
				zoom = cam.gameObject.AddComponent<ZoomTween>();
			}
			zoom.Begin(cam, size, position, time);
		}

		public static void StopZoom(this Camera cam)
		{
			ZoomTween zoom = cam.GetComponent<ZoomTween>();
			if(zoom)
			{
				zoom.enabled = false;
			}
		}

		public class ZoomTween : MonoBehaviour
		{
			Camera cam;
			float fromSize, toSize, time, elapsed;
			Vector3 fromPosition, toPosition;

			public void Begin(Camera camera, float size, Vector3 position, float length)
			{
				cam = camera;
				fromSize = cam.orthographicSize;
				toSize = size;
				fromPosition = cam.transform.position;
				toPosition = new Vector3(position.x, position.y, fromPosition.z);
				time = length;
				elapsed = 0;
				enabled = true;
			}

			void Update()
			{
				elapsed += Time.deltaTime;
				// A time of zero or less jumps to the targets on the first Update; with time 2,
				// after 0.5 s t is 0.25.
				float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1;
				cam.orthographicSize = Mathf.Lerp(fromSize, toSize, t);
				cam.transform.position = Vector3.Lerp(fromPosition, toPosition, t);
				if(t >= 1)
				{
					enabled = false;
				}
			}
		}
	}
}
