/*
 * Receives timer and tick events identified by an int id.
 */
namespace Rapid.Unity
{
	public interface ITimeEventReceiver
	{
		void OnTimerReached(int eventId);
        void OnTickReached(int eventId);
	}
}
