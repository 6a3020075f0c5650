/*
 * Ease animator that exposes its EaseAnimation2 objects, by index or name, and can play one
 * directly.
 */
namespace Rapid.Unity
{
	public interface IEaseAnimator2 : IEaseAnimator
	{
		EaseAnimation2 CurrentAnimation {get;}
		EaseAnimation2 GetAnimation(int index);
		EaseAnimation2 GetAnimation(string name);
		void Play(EaseAnimation2 anim, bool reversed, float delay);
	}
}
