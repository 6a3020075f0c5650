/*
 * Holds input maps for an InputManager, found by index, id or controller, and takes each map's
 * change notices; the device and controller id callbacks also pass the old device or id.
 */
namespace Rapid.Input
{
	public interface IInputMapCollector
	{
		InputManager InputManager {get;}
		
		InputMap GetInputMap(int index);
		InputMap FindInputMap(string id);
		InputMap FindInputMap(ControllerId controllerId);
		
		void OnDeviceChanged(InputMap sender, InputDevice oldDevice);
   		void OnDeviceRemapped(InputMap sender);
   		void OnDeviceRemoved(InputMap sender);
		
   		void OnLoadedPreset(InputMap sender);
   		void OnControllerIdChanged(InputMap sender, ControllerId oldId);
	}
}
