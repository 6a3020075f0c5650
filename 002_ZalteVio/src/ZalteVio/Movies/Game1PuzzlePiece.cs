/*
 * A draggable puzzle piece whose logical center is its BoxCollider center in world space.
 * SetCenter moves the transform so that center lands on a given point, and Show and Solved toggle
 * the piece together with its outline copy. SetColor paints every vertex one color.
 */
using Rapid.Unity;
using UnityEngine;

namespace ZalteVio.Movies
{
	public class Game1PuzzlePiece : MonoExtended
	{
		public BoxCollider Collider;
		private MeshFilter _meshFilter;
		public GameObject HidenPiece { get; set; }

		public override UnityEngine.Vector2 Center2
		{
			// TransformPoint gives a Vector3; conversion to Vector2 drops z.
			get { return transform.TransformPoint(Collider.center); }
		}

		public void SetCenter(UnityEngine.Vector2 c)
		{
			var d = transform.position;
			var cc = Center2;
			// Keeps the center's offset, e.g. position x 5 with center x 6 and target 10 gives x
			// 9; z is untouched.
			d.x = c.x + (d.x - cc.x);
			d.y = c.y + (d.y - cc.y);
			transform.position = d;
		}

		public override void CacheComponents()
		{
			base.CacheComponents();
			// Must run before SetColor, which uses this filter.
			_meshFilter = GetComponent<MeshFilter>();
		}

		public void Show()
		{
			HidenPiece.SetActive(true);
			SetActive(true);
		}

		public void Solved()
		{
			HidenPiece.SetActive(false);
			SetActive(false);
		}

		public void SetColor(Color32 color)
		{
			// MeshFilter.mesh returns a per-object mesh instance, so colors do not leak to other
			// pieces.
			var mesh = _meshFilter.mesh;
			if (mesh == null)
			{
				Debug.LogWarning("Piece " + name + " has no mesh!");
				return;
			}

			Color32[] v = mesh.colors32;
			// Rebuilds the color array when it is missing or does not match the vertex count.
			if (v == null || v.Length != mesh.vertexCount)
				v = new Color32[mesh.vertexCount];
			for (int i = 0; i < v.Length; i++)
				v[i] = color;
			mesh.colors32 = v;
			mesh.vertices = mesh.vertices;
		}

		public bool Contains(UnityEngine.Vector2 p)
		{
			var c = Center2;
			var s = (Vector2)Collider.size;
			// Tests p against the rectangle spanning Center2 minus to plus Collider.size in x and
			// y.
			return VMath.PointInsideRect2(p, c - s, c + s);
		}

		public float CenterDistanceSquared(UnityEngine.Vector2 p)
		{
			return (Center2 - p).sqrMagnitude;
		}
	}
}
