/*
 * Contract for named GUI elements that react to input start and to clicks.
 */
namespace Rapid.Unity.Gui
{
	public interface IGuiClickable
	{
		string Name { get; }
		
		void OnInput();
		void OnClick();
	}
}
