// Stand-in for the Unity engine (UnityEngine): Camera, with real screen/viewport/world maths (orthographic and perspective); it draws nothing. Only the members the project's code calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		float _aspect = -1f;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }
		public TransparencySortMode transparencySortMode { get; set; }

		/// <summary>
		/// Falls back to the first active and enabled camera when none is tagged MainCamera, so a
		/// scene with one untagged camera gets that camera here; Unity gives null when no enabled
		/// camera carries the MainCamera tag.
		/// </summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Engine.Cameras())
				{
					if (c._destroyed || !c.isActiveAndEnabled) continue;
					if (c.gameObject.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> r = new List<Camera>();
				foreach (Camera c in Engine.Cameras())
					if (!c._destroyed && c.isActiveAndEnabled) r.Add(c);
				r.Sort((a, b) => a.depth.CompareTo(b.depth));
				return r.ToArray();
			}
		}

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
		}

		public int pixelHeight { get { return (int)pixelRect.height; } }

		public float aspect
		{
			get
			{
				if (_aspect > 0f) return _aspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set { _aspect = value; }
		}

		/// <summary>
		/// Draws nothing in this stub, whereas Unity's Camera.Render renders the camera's view into
		/// its target.
		/// </summary>
		public void Render() { }

		float HalfHeight(float distance)
		{
			return orthographic ? orthographicSize : distance * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hh = HalfHeight(position.z), hw = hh * aspect;
			Vector3 local = new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hh = HalfHeight(local.z), hw = hh * aspect;
			if (hh == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / hw * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, dir);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }
}
