/*
 * Converts Unity values to and from the space-separated numbers of an XmlAttribute. Joint motor,
 * limit and spring settings become XmlNodes with one attribute per field. Setters call Clear and
 * then add components in the order the getters read them by index. Each joint ToXml writes the
 * attribute names that the matching Load method reads, and any attribute missing on load takes 0
 * or false.
 */
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// Reads and writes Unity values as XML attribute values (components in order, separated by
	/// spaces) and joint settings as XML nodes.
	/// </summary>
	public static class UnityXml
	{
		public static Vector2 GetVector2(this XmlAttribute a) { return new Vector2(a.TryGetFloat(0), a.TryGetFloat(1)); }
		public static void SetVector2(this XmlAttribute a, Vector2 v) { a.Clear(); a.Add(v.x); a.Add(v.y); }

		public static Vector3 GetVector3(this XmlAttribute a) { return new Vector3(a.TryGetFloat(0), a.TryGetFloat(1), a.TryGetFloat(2)); }
		public static void SetVector3(this XmlAttribute a, Vector3 v) { a.Clear(); a.Add(v.x); a.Add(v.y); a.Add(v.z); }

		public static Quaternion GetQuaternion(this XmlAttribute a) { return new Quaternion(a.TryGetFloat(0), a.TryGetFloat(1), a.TryGetFloat(2), a.TryGetFloat(3)); }

		/// <summary>
		/// x, y, width, height.
		/// </summary>
		public static Rect GetRect(this XmlAttribute a) { return new Rect(a.TryGetFloat(0), a.TryGetFloat(1), a.TryGetFloat(2), a.TryGetFloat(3)); }
		public static void SetRect(this XmlAttribute a, Rect r) { a.Clear(); a.Add(r.x); a.Add(r.y); a.Add(r.width); a.Add(r.height); }

		/// <summary>
		/// Min x, min y, max x, max y.
		/// </summary>
		public static Aabb2 GetAabb2(this XmlAttribute a) { return new Aabb2(new Vector2(a.TryGetFloat(0), a.TryGetFloat(1)), new Vector2(a.TryGetFloat(2), a.TryGetFloat(3))); }
		/// <summary>
		/// Writes min x, min y, max x, max y: a box from 1,2 to 3,4 becomes the components 1, 2, 3,
		/// 4.
		/// </summary>
		public static void SetAabb2(this XmlAttribute a, Aabb2 b) { a.Clear(); a.Add(b.Min.x); a.Add(b.Min.y); a.Add(b.Max.x); a.Add(b.Max.y); }

		/// <summary>
		/// r g b, and a when given (255 otherwise).
		/// </summary>
		public static Color32 GetColor32(this XmlAttribute a) { return new Color32(a.TryGetByte(0), a.TryGetByte(1), a.TryGetByte(2), a.Count > 3 ? a.TryGetByte(3) : (byte)255); }
		/// <summary>
		/// Only r, g and b are written, so GetColor32 reads such an attribute back with alpha 255,
		/// whatever the colour's alpha was.
		/// </summary>
		public static void SetColorRGB(this XmlAttribute a, Color32 c) { a.Clear(); a.Add(c.r); a.Add(c.g); a.Add(c.b); }

		public static Vector2 TryGetAttributeVector2(this XmlNode node, string name, Vector2 defaultValue)
		{
			// The default is used only when the attribute is absent; an attribute that is present
			// is parsed by GetVector2.
			XmlAttribute a = node.TryGetAttribute(name);
			return a != null ? a.GetVector2() : defaultValue;
		}

		public static Rect TryGetAttributeRect(this XmlNode node, string name, Rect defaultValue)
		{
			XmlAttribute a = node.TryGetAttribute(name);
			return a != null ? a.GetRect() : defaultValue;
		}

		public static XmlNode ToXml(JointMotor motor)
		{
			XmlNode node = new XmlNode("Motor");
			node.CreateAttribute("TargetVelocity", motor.targetVelocity);
			node.CreateAttribute("Force", motor.force);
			// The bool is stored as 1 or 0 and is read back through TryGetAttributeBool in
			// LoadJointMotor.
			node.CreateAttribute("FreeSpin", motor.freeSpin ? 1 : 0);
			return node;
		}

		public static XmlNode ToXml(JointLimits limits)
		{
			XmlNode node = new XmlNode("Limits");
			node.CreateAttribute("Min", limits.min);
			node.CreateAttribute("Max", limits.max);
			node.CreateAttribute("MinBounce", limits.minBounce);
			node.CreateAttribute("MaxBounce", limits.maxBounce);
			return node;
		}

		public static XmlNode ToXml(JointSpring spring)
		{
			XmlNode node = new XmlNode("Spring");
			node.CreateAttribute("Spring", spring.spring);
			node.CreateAttribute("Damper", spring.damper);
			node.CreateAttribute("TargetPosition", spring.targetPosition);
			return node;
		}

		/// <summary>
		/// The node's name is not checked, so any node carrying these attribute names loads; absent
		/// attributes give 0 and false.
		/// </summary>
		public static JointMotor LoadJointMotor(XmlNode node)
		{
			JointMotor motor = new JointMotor();
			motor.targetVelocity = node.TryGetAttributeFloat("TargetVelocity", 0f);
			motor.force = node.TryGetAttributeFloat("Force", 0f);
			motor.freeSpin = node.TryGetAttributeBool("FreeSpin", false);
			return motor;
		}

		/// <summary>
		/// Reads the attribute names written by ToXml(JointLimits), each defaulting to 0.
		/// </summary>
		public static JointLimits LoadJointLimit(XmlNode node)
		{
			JointLimits limits = new JointLimits();
			limits.min = node.TryGetAttributeFloat("Min", 0f);
			limits.max = node.TryGetAttributeFloat("Max", 0f);
			limits.minBounce = node.TryGetAttributeFloat("MinBounce", 0f);
			limits.maxBounce = node.TryGetAttributeFloat("MaxBounce", 0f);
			return limits;
		}

		public static JointSpring LoadJointSpring(XmlNode node)
		{
			JointSpring spring = new JointSpring();
			spring.spring = node.TryGetAttributeFloat("Spring", 0f);
			spring.damper = node.TryGetAttributeFloat("Damper", 0f);
			spring.targetPosition = node.TryGetAttributeFloat("TargetPosition", 0f);
			return spring;
		}
	}
}
