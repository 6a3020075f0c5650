/*
 * A reference by Id that is initialized with a sender to hold an object of a reported type.
 */
using System;
using Rapid.IO;

namespace Rapid.Unity
{
	public interface IObjectReference
	{
		string Id {get;}
		
		[SerializeIgnore]
		object Object {get;set;}
		
		Type ObjectType {get;}
		bool IsInitialized {get;}
		
		bool Initialize(object sender);
	}
}
