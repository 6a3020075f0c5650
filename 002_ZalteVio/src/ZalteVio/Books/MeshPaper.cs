/*
 * Animates a book page turning by bending a flat grid mesh. Setting TurnAmount derives angle,
 * squish and curl, then TurnPage rebuilds the plane through UpdateMesh and repositions each vertex
 * column: columns on the turning half are rotated by angle, shortened and lifted along the curves,
 * and the rest stay flat. The new vertices are then written back to the MeshFilter's mesh.
 */
using UnityEngine;
using Rapid;
using Rapid.Unity;

namespace ZalteVio.Books
{
	public class MeshPaper : MonoExtended
	{
		[SerializeField]
		MeshRenderer _renderer;

		public override Renderer renderer
		{
			get
			{
				return _renderer ?? GetComponent<MeshRenderer>();
			}
		}

		public bool UseUvs;
		public Vector2 Size;

		public int QuadColumns = 50;

		public int vertexCountX = 10;
		public int vertexCountY = 10;


		float _turnAmount;
		public float TurnAmount
		{
			get
			{
				return _turnAmount;
			}

			set
			{
				// Near-equal values are skipped so repeated assignments do not rebuild the mesh;
				// UpdateTurnAmount itself has no such check.
				if (Mathr.Approximately(_turnAmount, value))
				{
					return;
				}

				UpdateTurnAmount(value);
			}
		}

		public void UpdateTurnAmount(float value)
		{
			_turnAmount = value;
			// Turn 0 gives angle 90, 0.5 gives 180 and 1 gives 270. Squish peaks mid-turn: at 0.5
			// it is 0.6 (turnToSquish) and curl is 2.4, while at 0 or 1 both are 0.
			angle = _turnAmount * 180 + 90;
			float halfTurn = _turnAmount;
			squish = (1.0f - Mathr.Abs(halfTurn - 0.5f) * 2.0f) * turnToSquish;			
			curl = (squish) * 4.0f;
			
			TurnPage();
		}

		public float angle;

		public float squish;
		public float turnToSquish = 0.6f;

		public float squishScale = 0.6f;
		public float curl;

		public AnimationCurve SquishCurve;
		public AnimationCurve SquishScaleCurve;

		public override void CacheComponents()
		{
			base.CacheComponents();

			_renderer = GetComponent<MeshRenderer>();
		}

		Vector3[] _vertices;


		MeshFilter _meshFilter; 

		Mesh _createdMesh;

		public void UpdateMesh()
		{
			_meshFilter = gameObject.GetOrAddComponent<MeshFilter>();

			Mesh mesh = MeshTools.CreatePlane(Vector2.zero, Size, vertexCountX, vertexCountY);
			this._vertices = mesh.vertices;

			if(Application.isEditor)
			{
				_meshFilter.sharedMesh = mesh;
			}
			else
			{
				// Every TurnPage call builds a fresh plane, so outside the editor the mesh from
				// the previous call is destroyed before it is replaced.
				if (_createdMesh != null)
				{
					Destroy(_createdMesh);
				}
				_createdMesh = mesh;
				_meshFilter.mesh = mesh;
			}
		}

		public void TurnPage()
		{
			UpdateMesh();

			Vector2 hs = Size;

			squish = Mathr.Clamp01(squish);
			Vector2 currentDir = Radians2.ToVector(Mathf.Deg2Rad * angle);
			Vector2 perpDir = currentDir.PerpendicularLeft();

			
			// draw mesh
			float interval = 1.0f / vertexCountX;
			float intervalY = 1f / vertexCountY;

			float squishScale2 = 1f - squish * squishScale;

			bool even = _turnAmount > 0f;

			for (int x = 0; x <= vertexCountX; x++)
			{
				Vector2 pointOnEdge = Vector2.zero;
				
				float lenghtRel = x * interval - 0.5f;

				// lenghtRel runs from -0.5 to 0.5 across the page. Positive columns turn when
				// _turnAmount > 0; otherwise the rest turn, including the centre column where
				// lenghtRel is 0.
				if (even == lenghtRel > 0)
				{
					float lenghtAbs = Mathr.Abs(lenghtRel);

					// curveRel is 0 at the centre and 1 at the outer edge, so with 10 columns x =
					// 7 gives 0.4.
					float curveRel = 1.0f - Mathr.Abs((lenghtAbs - 0.5f) * 2.0f);

					float extent = SquishCurve.Evaluate(SquishScaleCurve.Evaluate(curveRel)) * hs.x * curl;
					Vector2 flatDist = (currentDir * lenghtRel) * hs.x * squishScale2;
					pointOnEdge = flatDist + (perpDir * extent);
				}
				else
				{
					pointOnEdge = new Vector2(lenghtRel * hs.x, 0f);
				}

				Vector3 pointOnEdge3 = new Vector3(pointOnEdge.x, 0.0f, pointOnEdge.y);

				// iterate downwards
				for (int y = 0; y <= vertexCountY; y++)
				{
					int row = y * (vertexCountX + 1);
					pointOnEdge3.y = ((y * intervalY - 0.5f) * 2f) * hs.y;

					_vertices[row + x] = pointOnEdge3;
				}
			}

			
			Mesh mesh = Application.isEditor ? _meshFilter.sharedMesh : _meshFilter.mesh;

			if(mesh == null)
			{
				UpdateMesh();
			}

			mesh = Application.isEditor ? _meshFilter.sharedMesh : _meshFilter.mesh;

			mesh.vertices = _vertices;
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			
			if(Application.isEditor)
			{
				_meshFilter.sharedMesh = mesh;
			}
			else
			{
				_meshFilter.mesh = mesh;
			}					
		}
	}
}
