/*
 * Contract for GUI elements that report pointer-over state and react to hover and leave.
 */
namespace Rapid.Unity.Gui
{
	public interface IGuiHoverable
	{
		bool IsOver { get; }
		
		void OnHover();
		void OnLeave();
	}
}
