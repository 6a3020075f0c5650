/*
 * Describes one bindable input: its name, inversion, owning controller, button state and press
 * timing, with a float reading from GetValue and an XML form from ToXml.
 */
using System;
using Rapid.Xml;

namespace Rapid.Input
{
	public interface IInput
	{
		string Name {get;set;}
		bool Inverted {get;set;}
		InputInfo Info {get;set;}
		object Tag {get;set;}
		string TypeName {get;}
		string Id {get;}
		InputType Type {get;}
		ControllerId ControllerId {get;}
		bool Receiving {get;}
		ButtonState State {get;}
		double LastTimePressed {get;}
		double TimeSincePressed {get;}
		
		float GetValue();
		XmlNode ToXml();
	}
}
