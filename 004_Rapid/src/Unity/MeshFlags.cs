/*
 * Flags selecting parts of mesh data, starting at bit 1.
 */
using System;

namespace Rapid.Unity
{
	[Flags]
	public enum MeshFlags
	{
		Vertices 	= 1<<1,
		Normals 	= 1<<2,
		Triangles 	= 1<<3,
		Tangents 	= 1<<4,
		Uvs 		= 1<<5,
		Uvs2 		= 1<<6,
		Colors 		= 1<<7,
		BindPoses	= 1<<8,
		BoneWeights	= 1<<9,
		SubMeshCount = 1<<10,
		None = 0,
		/// <summary>
		/// Default sums to 2 + 4 + 8 + 32 = 46; All covers bits 1 to 10, giving 2046.
		/// </summary>
		Default = Vertices | Normals | Triangles | Uvs,
		DefaultAndColors = Default | Colors,
		All = Vertices | Normals | Triangles | Tangents | Uvs | Uvs2 | Colors | BindPoses | BoneWeights | SubMeshCount,
		Basic = Vertices | Normals | Triangles
	}
}
