namespace Rapid {

	/// <summary>
	/// A named object of the framework.
	/// </summary>
	public interface IObject {
		string Name { get; }
	}
}
