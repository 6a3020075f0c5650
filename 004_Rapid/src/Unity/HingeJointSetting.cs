using System;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Rapid.Unity {
	/// <summary>
	/// Hinge joint setting.
	/// </summary>
	[Serializable]
	public class HingeJointSetting : JointSetting {
		/// <summary>
		/// The motor.
		/// </summary>
		public JointMotor Motor;

		/// <summary>
		/// The limits.
		/// </summary>
		public JointLimits Limits;

		/// <summary>
		/// The spring.
		/// </summary>
		public JointSpring Spring;

		/// <summary>
		/// The flags.
		/// </summary>
		public HingeJointFlags Flags = HingeJointFlags.Default;
        /// <summary>
        /// Cached so enum parsing in FromXml does not call typeof on each load.
        /// </summary>
        public static readonly Type HingeJointFlagsType = typeof(HingeJointFlags);

		/// <summary>
		/// Gets a value indicating whether this <see cref="Rapid.Unity.HingeJointSetting"/> use motor.
		/// </summary>
		/// <value><c>true</c> if use motor; otherwise, <c>false</c>.</value>
		// ReSharper disable once UnusedMember.Global
		public bool UseMotor {
			get { return Mask.GetFlags((byte)Flags, (byte)HingeJointFlags.UseMotor); }
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Rapid.Unity.HingeJointSetting"/> use limits.
		/// </summary>
		/// <value><c>true</c> if use limits; otherwise, <c>false</c>.</value>
		// ReSharper disable once UnusedMember.Global
		public bool UseLimits {
			get { return Mask.GetFlags((byte)Flags, (byte)HingeJointFlags.UseLimits); }
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Rapid.Unity.HingeJointSetting"/> use spring.
		/// </summary>
		/// <value><c>true</c> if use spring; otherwise, <c>false</c>.</value>
		// ReSharper disable once UnusedMember.Global
		public bool UseSpring {
			get { return Mask.GetFlags((byte)Flags, (byte)HingeJointFlags.UseSpring); }
		}

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Rapid.Unity.HingeJointSetting"/> class.
        /// </summary>
        public HingeJointSetting() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Rapid.Unity.HingeJointSetting"/> class.
		/// </summary>
		/// <param name="flags">Flags.</param>
		public HingeJointSetting(HingeJointFlags flags) {
			Flags = flags;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Rapid.Unity.HingeJointSetting"/> class.
		/// </summary>
		/// <param name="node">Node.</param>
		public HingeJointSetting(Xml.XmlNode node) : base(node) {
            
        }

        #endregion

        #region Public and protected methods

        /// <summary>
        /// Writes the bytes.
        /// </summary>
        /// <param name="writer">Writer.</param>
        public override void WriteBytes(BinaryWriter writer) {
			base.WriteBytes(writer);
			// Flags are written as one byte, so they must fit in 8 bits; order must match
			// ReadBytes after the base fields.
			writer.Write((byte)Flags);
			writer.Write(Motor);
			writer.Write(Limits);
			writer.Write(Spring);
		}

		/// <summary>
		/// Reads the bytes.
		/// </summary>
		/// <param name="reader">Reader.</param>
		public override void ReadBytes(BinaryReader reader) {
			base.ReadBytes(reader);
			Flags = (HingeJointFlags)reader.ReadByte();
			Motor = reader.ReadJointMotor();
			Limits = reader.ReadJointLimits();
			Spring = reader.ReadJointSpring();
		}

		/// <summary>
		/// Froms the xml.
		/// </summary>
		/// <param name="node">Node.</param>
		public override void FromXml(Xml.XmlNode node) {
			base.FromXml(node);
            // Unlike the base fields, a missing Flags attribute replaces the current value with
            // UseLimits and UseSpring rather than keeping it.
            Flags = node.TryGetAttributeEnum<HingeJointFlags>("Flags", HingeJointFlagsType, HingeJointFlags.UseLimits | HingeJointFlags.UseSpring);
            // Child nodes are matched by name and any order is accepted; absent children leave
            // Motor, Limits or Spring unchanged.
            foreach (Xml.XmlNode n in node) {
                if (n.Name == "Motor")
                    Motor = UnityXml.LoadJointMotor(n);
                if (n.Name == "Limits")
                    Limits = UnityXml.LoadJointLimit(n);
                if (n.Name == "Spring")
                    Spring = UnityXml.LoadJointSpring(n);
            }
        }

		/// <summary>
		/// Toes the xml.
		/// </summary>
		/// <returns>The xml.</returns>
		public override Xml.XmlNode ToXml() {
			Xml.XmlNode node = base.ToXml();
			// Renaming the base node keeps the base attributes while marking the node as a hinge
			// setting.
			node.Name = "HingeJointSetting";
			node.CreateAttribute("Flags", Flags);
			node.Add(UnityXml.ToXml(Motor));
			node.Add(UnityXml.ToXml(Limits));
			node.Add(UnityXml.ToXml(Spring));
			return node;
		}

		#endregion
	}

}
