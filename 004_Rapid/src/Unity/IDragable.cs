/*
 * Something with a drag lifecycle of start, drag and release, plus a dragging flag.
 */
namespace Rapid.Unity
{
	public interface IDragable
	{
		bool IsDragging {get;}
		void StartDrag();
		void Drag();
		void ReleaseDrag();
	}
}
