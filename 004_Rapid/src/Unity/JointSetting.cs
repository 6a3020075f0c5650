using System;
using System.IO;
using UnityEngine;
using Rapid.Xml;

namespace Rapid.Unity {
	/// <summary>
	/// Joint setting.
	/// </summary>
	[Serializable]
	public class JointSetting {
		/// <summary>
		/// The axis.
		/// </summary>
		public Vector3 Axis = -Vector3.forward;

		/// <summary>
		/// The anchor.
		/// </summary>
		public Vector3 Anchor = Vector3.zero;

		/// <summary>
		/// The break force.
		/// </summary>
		public float BreakForce = 0f;

		/// <summary>
		/// The break torque.
		/// </summary>
		public float BreakTorque = 0f;
        
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Rapid.Unity.JointSetting"/> class.
		/// </summary>
		public JointSetting() {
			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Rapid.Unity.JointSetting"/> class.
		/// </summary>
		/// <param name="node">Node.</param>
		public JointSetting(XmlNode node) {
			FromXml(node);
		}

		#endregion

		#region Public and protected methods

		/// <summary>
		/// Writes the bytes.
		/// </summary>
		/// <param name="writer">Writer.</param>
		public virtual void WriteBytes(BinaryWriter writer) {
			// Field order is the binary format; ReadBytes must read in exactly this order, and
			// subclasses append after it.
			writer.Write(Axis);
			writer.Write(Anchor);
			writer.Write(BreakForce);
			writer.Write(BreakTorque);
		}

		/// <summary>
		/// Reads the bytes.
		/// </summary>
		/// <param name="reader">Reader.</param>
		public virtual void ReadBytes(BinaryReader reader) {
			Axis = reader.ReadVector3();
			Anchor = reader.ReadVector3();
			BreakForce = reader.ReadSingle();
			BreakTorque = reader.ReadSingle();
		}

		/// <summary>
		/// Froms the xml.
		/// </summary>
		/// <param name="node">Node.</param>
		public virtual void FromXml(XmlNode node) {
            // Missing attributes leave the current values, so defaults or earlier values survive a
            // partial node.
            if (node.HasAttribute("Axis"))
                Axis = UnityXml.GetVector3(node.GetAttribute("Axis"));
            if (node.HasAttribute("Anchor"))
                Anchor = UnityXml.GetVector3(node.GetAttribute("Anchor"));
            if (node.HasAttribute("BreakForce"))
                BreakForce = node.GetAttribute("BreakForce").ValueFloat;
            if (node.HasAttribute("BreakTorque"))
                BreakTorque = node.GetAttribute("BreakTorque").ValueFloat;
        }

		/// <summary>
		/// Toes the xml.
		/// </summary>
		/// <returns>The xml.</returns>
		public virtual XmlNode ToXml() {
			// Subclasses reuse this node and rename it, so attribute names here are shared by the
			// derived formats.
			XmlNode node = new XmlNode("JointSetting");
			node.CreateAttribute("Axis", Axis);
			node.CreateAttribute("Anchor", Anchor);
			node.CreateAttribute("BreakForce", BreakForce);
			node.CreateAttribute("BreakTorque", BreakTorque);
			return node;
		}

		#endregion

	}
}
