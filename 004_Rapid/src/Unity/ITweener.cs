/*
 * Animator with time and percent progress that can stop, rewind and play, optionally for a
 * duration or from a percent toward a target, plus Out, In and InOut.
 */
namespace Rapid.Unity
{
	public interface ITweener : IAnimator
	{
		float AnimationTime {get;set;}
		float AnimationPercent {get;set;}
		void Stop();
		void Rewind();
		void Play();
		void Play(float duration);
		void PlayFrom(float percent);
		void PlayFrom(float percent, float target);
		void PlayFrom(float percent, float target, float duration);
		void Out();
		void In();
		void InOut();
	}
}
