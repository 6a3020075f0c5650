namespace Rapid.Unity
{
	/// <summary>
	/// How a resource reference is resolved when read; FindBestSimilar takes the first resource
	/// with the id in any collection of the package.
	/// </summary>
	public enum ResourceRequestResult
	{
		FindBestSimilar = -1
	}
}
