namespace Rapid.Xml
{
	/// <summary>
	/// Used to request priority parsing of an element prior to its children having been parsed for the 
	/// purpose of testing whether to skip the element and all nested children.
	/// For example, an event handler assigned to parse "Item" nodes, will stop the Xml reader and return the "Item" node for the event handler to parse.
	/// The delegate will proceed synchronously and perform any necessary operations on the node it is provided.
	/// To stop parsing during this callback, the event handler can return <c>false</c>, which 
	/// indicates that the reader should proceed as if the node within which its children are contained was parsed during this event.
	/// This node is a placeholder for that node. Any reader can be used to sample the state of the callback node and branch
	/// operations accordingly.
	/// </summary>
	/// <param name="node">The node selected to be parsed.</param>
	/// <returns><c>True</c> if successful to parse the provided node, <c>false</c> otherwise.</returns>
	public delegate bool XmlParsedNode(XmlNode node);
}
