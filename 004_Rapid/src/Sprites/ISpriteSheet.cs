/*
 * A sprite sheet resource, serializable to binary and XML, holding frames, sprite types and
 * animations over one texture. Frames are found by pixel position or id, and world sizes come from
 * a frame or a UV size plus a layer.
 */
using System.Collections.Generic;
using Rapid.IO;
using Rapid.Collections;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Sprites
{
	public interface ISpriteSheet : IResource, IBinarySerializable, IXmlSerializable 
	{
		SpriteFrameCollection Frames {get;}
		List<SpriteType> SpriteTypes {get;}
		List<SpriteAnimation> Animations {get;}
		Texture2D SheetTexture {get;}
		Material SheetMainMaterial {get;}
		Vector2 TextureSize {get;}
		
		float ZSkew {get;set;}
		SpriteAtlasAsset SpriteAtlas {get;}
		
		Vector2 GetSizeWorld(int frame, int layer);
		Vector2 GetSizeWorld(Vector2 uvSize, int layer);
		
		SpriteFrameReference PickFrame(Point2 pixelPosition);
		SpriteFrameReference FindFrame(string resourceId);
		SpriteAnimation FindSpriteAnimation(string id);
		Material GetMaterial(int index);
	}
}
