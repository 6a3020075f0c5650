/*
 * A sprite quad whose shown frame is set through a frame reference.
 */
using UnityEngine;
using Rapid.Collections;
using Rapid.Unity;

namespace Rapid.Sprites
{
	public interface ISprite : ISpriteQuad
	{
		SpriteFrameReference Frame {get;set;}
	}
}
