/*
 * Pooled mud puddle type that adds nothing to PooledObject.
 */
using UnityEngine;
using Rapid.Unity;
using Rapid;
using Rapid.Sprites;

namespace ZalteVio.ToddlerGarage
{
	public class MudPuddle : PooledObject
	{
	}
}
