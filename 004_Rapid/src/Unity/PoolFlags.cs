/*
 * Pool option flags from bit 1 up; the enum has no access modifier, so it is internal to its
 * assembly.
 */
using System;
using Rapid.Collections;

namespace Rapid.Unity
{
	[Flags]
	enum PoolFlags
	{
		None = 0,
		ForceRecycle = 1<<1,
		Editable = 1<<2,
		SaveAndLoad = 1<<3,
		KeepOriginalName = 1<<4,
		LazyClone = 1<<5,
		LockX = 1<<6,
		LockY = 1<<7,
		LockZ = 1<<8
	}
}
