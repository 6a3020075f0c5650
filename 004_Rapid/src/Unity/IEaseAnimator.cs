/*
 * Animator that plays an animation by index or name, optionally reversed, after a delay.
 */
namespace Rapid.Unity
{
	public interface IEaseAnimator : IAnimator
	{
		float Delay {get;set;}
		void Play(int anim, bool reversed, float delay);
		void Play(string anim, bool reversed, float delay);
	}
}
