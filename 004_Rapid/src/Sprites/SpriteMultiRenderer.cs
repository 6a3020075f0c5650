/*
 * Batches the child sprite instances into one dynamic mesh owned by this renderer. Instances only
 * set Rebuild or RefreshColors, and LateUpdate then either rebuilds vertices, UVs, colours and
 * triangles from the current children or rewrites the tint array alone, clearing both flags
 * afterwards. The renderer takes its single material from the first collected instance's sheet, so
 * every instance in the batch draws with that material.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rapid.Sprites
{
	/// <summary>
	/// Draws all SpriteMultiInstance children as one mesh. Instances only mark Rebuild or
	/// RefreshColors; the batch is regenerated once in LateUpdate.
	/// </summary>
	[AddComponentMenu("Rapid/Sprites/Sprite Multi Renderer")]
	public class SpriteMultiRenderer : MonoBehaviour
	{
		/// <summary>
		/// Instances parent themselves under this renderer when set.
		/// </summary>
		public bool AutoParent = true;
		public Color32 defaultColor = new Color32(255, 255, 255, 255);

		[System.NonSerialized] public bool Rebuild = true;
		[System.NonSerialized] public bool RefreshColors = false;

		MeshFilter _filter;
		MeshRenderer _renderer;
		Mesh _mesh;
		readonly List<SpriteMultiInstance> _instances = new List<SpriteMultiInstance>();
		Color32[] _colors;

		public bool IsVisible { get { return _renderer != null && _renderer.isVisible; } }

		void LateUpdate()
		{
			// A rebuild writes fresh tints too, so RefreshColors is only acted on when no rebuild
			// is pending; both flags are cleared either way.
			if (Rebuild) BuildMesh();
			else if (RefreshColors) UpdateColors();

			Rebuild = false;
			RefreshColors = false;
		}

		/// <summary>
		/// Creates the mesh on first use, reusing any MeshFilter and MeshRenderer already on the
		/// object and adding them otherwise.
		/// </summary>
		void CheckMesh()
		{
			if (_mesh != null) return;
			_filter = GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>();
			_renderer = GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>();
			_mesh = new Mesh();
			_mesh.MarkDynamic();
			_filter.sharedMesh = _mesh;
		}

		/// <summary>
		/// One quad per visible instance with a frame, in the renderer's local space.
		/// </summary>
		void BuildMesh()
		{
			CheckMesh();
			_instances.Clear();
			foreach (var instance in GetComponentsInChildren<SpriteMultiInstance>())
				if (instance.RenderEnabled && !instance.Frame.IsNull) _instances.Add(instance);

			int count = _instances.Count;
			// Four vertices and six triangle indices per instance: three instances give 12
			// vertices and 18 indices, with quad i starting at vertex 4i and index 6i.
			var vertices = new Vector3[count * 4];
			var uvs = new Vector2[count * 4];
			var tris = new int[count * 6];
			_colors = new Color32[count * 4];

			for (int i = 0; i < count; i++)
			{
				var instance = _instances[i];
				var frame = instance.Frame;
				Vector2 min, max;
				frame.Sheet.Frames.CalculateEdges(frame.Index, instance.Flags, instance.Size2, out min, out max);
				// The instance's world position is brought into this renderer's local space before
				// its own offset is added, because the mesh is drawn under this transform.
				Vector3 offset = transform.InverseTransformPoint(instance.transform.position) + instance.Offset;
				SpriteBase.AssignVertices(vertices, offset, ref min, ref max, i * 4);
				frame.Sheet.Frames.AssignUvs(frame.Index, uvs, i * 4);
				SpriteBase.GenerateQuadTriangles(instance.ClockwiseWinding, tris, i * 6, i * 4);
				for (int j = 0; j < 4; j++) _colors[i * 4 + j] = instance.Tint;
			}

			_mesh.Clear();
			_mesh.vertices = vertices;
			_mesh.uv = uvs;
			_mesh.colors32 = _colors;
			_mesh.triangles = tris;
			_mesh.RecalculateBounds();

			if (count > 0) _renderer.sharedMaterial = _instances[0].Frame.Sheet.SheetMainMaterial;
		}

		void UpdateColors()
		{
			// The colour array must still match the instance list collected at the last rebuild;
			// if the count differs nothing is written and only a Rebuild restores the tints.
			if (_mesh == null || _colors == null || _colors.Length != _instances.Count * 4) return;
			for (int i = 0; i < _instances.Count; i++)
				for (int j = 0; j < 4; j++) _colors[i * 4 + j] = _instances[i].Tint;
			_mesh.colors32 = _colors;
		}
	}
}
