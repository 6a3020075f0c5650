/*
 * Object that handles the release of an input pointer.
 */
namespace Rapid.Unity
{
	public interface IInteractiveObject
	{
		void Release(Input.InputPointer data);
	}
}
