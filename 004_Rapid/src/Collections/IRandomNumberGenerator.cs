namespace Rapid.Collections
{
	/// <summary>
	/// Source of random numbers for the randomizers; UnityRandomizer makes the int range inclusive.
	/// </summary>
	public interface IRandomNumberGenerator
	{
		int Seed {get;set;}
		int Range(int min, int max);
		float Range(float min, float max);
	}
}
