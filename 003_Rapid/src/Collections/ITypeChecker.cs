using System;
using System.Linq;

namespace Rapid.Collections
{
	/// <summary>
	/// An interface to evaluate whether types derive from a specific base type.
	/// </summary>
	public interface ITypeChecker
	{
		/// <summary>
		/// Evaluates the type parameter <paramref name="type"/> and determines whether 
		/// the type is derived from the required base type.
		/// </summary>
		/// <param name="type">The type to check.</param>
		/// <returns><c>True</c> if the <paramref name="type"/> extends this instance, <c>false</c> otherwise.</returns>
		bool CheckType(Type type);
		/// <summary>
		/// Counterpart of CheckType that takes an instance. This interface does not specify the
		/// result for a null obj.
		/// </summary>
		bool CheckTypeOf(object obj);
	}
}
