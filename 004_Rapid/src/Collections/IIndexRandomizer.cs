/*
 * Declares a random index picker with a MaxIndex bound and a swappable number generator.
 */
using System.Linq.Expressions;
using Rapid;
using Rapid.Input;

namespace Rapid.Collections
{
	public interface IIndexRandomizer
	{
		IRandomNumberGenerator NumberGenerator {get;set;}
			int MaxIndex {get;}
				int GetRandomIndex();
	}
}
