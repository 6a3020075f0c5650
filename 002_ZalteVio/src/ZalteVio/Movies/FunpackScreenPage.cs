/*
 * Holds the icon and text slots of one funpack page, which FunpackScreen fills by index.
 */
using UnityEngine;
using Rapid.Sprites;
using Rapid.Unity;
namespace ZalteVio.Movies
{
	// Screen Objects
	public class FunpackScreenPage: MonoExtended
	{
		public SpriteEdit[] PackIcons;
		public SpriteEdit[] GameIcons;

		public TextMesh[] GameTitles;
		
		public SpriteEdit[] MovieIcons;
		public TextMesh[] MovieTitles;
	}
}
