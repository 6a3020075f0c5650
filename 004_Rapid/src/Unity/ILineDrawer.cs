/*
 * Declares 3D line drawing with a current color, set from Color or Color32. ILineDrawer2 adds 2D
 * lines, quads, boxes and circles, with thickness and outline variants.
 */
using UnityEngine;

namespace Rapid.Unity
{
	public interface ILineDrawer
	{
		Color32 CurrentColor {get;set;}
		void SetColor(Color color);
		void SetColor(Color32 color);
		
		void DrawLine(Vector3 a, Vector3 b);
		void DrawLine(Vector3 a, Vector3 b, Color32 color);
	}
	
	/// <summary>
	/// Vector2 arguments pick these overloads over the inherited Vector3 ones, since an exact match
	/// beats Unity's implicit Vector2-to-Vector3 conversion.
	/// </summary>
	public interface ILineDrawer2 : ILineDrawer
	{
		void DrawLine(Vector2 a, Vector2 b);
		void DrawLine(Vector2 a, Vector2 b, Color32 color);
		void DrawLine(Vector2 a, Vector2 b, float thickness, Color32 color);
		void DrawQuad(Vector2 a, Vector2 b, Vector2 c, Vector2 d, Color32 color);
		
		void DrawBox(Vector2 min, Vector2 max, Vector2 thickness, Color32 color);
		void DrawCircle(Vector2 point, float radius, Color32 color);
		void DrawCircle(Vector2 position, float radius, float thickness, Color32 color);
		
		void DrawBoxLines(Rect box, Color32 color);
		void DrawBoxLines(Vector2 min, Vector2 max, Color32 color);
		void DrawCircleLines(Vector2 point, float radius, Color32 color);
	}
}
