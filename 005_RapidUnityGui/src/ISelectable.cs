/*
 * Contract for elements with a selected state that Select and Deselect switch.
 */
namespace Rapid.Unity.Gui
{
	public interface ISelectable
	{
		bool Selected { get; }
		void Select();
		void Deselect();
	}
}
