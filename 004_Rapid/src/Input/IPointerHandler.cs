/*
 * An object that can be given input pointers and can release them again.
 */
namespace Rapid.Input
{
	public interface IPointerHandler : IObject
	{
		bool CanReceivePointers {get;}
		
		bool AssignPointer(InputPointer pointer);
		void ReleasePointer(InputPointer pointer);
	}
}
