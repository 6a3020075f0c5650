namespace Rapid.Collections
{
	/// <summary>
	/// A resource identified by a string id.
	/// </summary>
	public interface IResource
	{
		string Id {get;}
	}
}
