/*
 * An object that reports whether it is playing.
 */
namespace Rapid.Unity
{
	public interface IAnimator : IObject
	{
		bool IsPlaying {get;}
	}
}
