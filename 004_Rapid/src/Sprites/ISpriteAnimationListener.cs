/*
 * Callbacks a SpriteAnimated sends on play, on each frame, on loop, at the end and on stop.
 */
namespace Rapid.Sprites
{
	public interface ISpriteAnimationListener
	{
		void OnAnimationPlay(SpriteAnimated sender);
		void OnAnimationFrame(SpriteAnimated sender, int frame);
		void OnAnimationLooped(SpriteAnimated sender);
		void OnAnimationEnd (SpriteAnimated sender);
		void OnPlaybackStopped(SpriteAnimated sender);
	}
}
