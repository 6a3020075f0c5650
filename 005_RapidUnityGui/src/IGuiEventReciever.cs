/*
 * Receiver contract for clicks, text submissions and scroll list snaps raised by GUI controls.
 */
namespace Rapid.Unity.Gui
{
	public interface IGuiEventReciever : IBehaviour
	{
		void OnClick(IGuiClickable sender, WorldPointer pointer);
		void OnSubmit(TextInput sender);
		void OnSnap(ScrollList sender);
	}
}
