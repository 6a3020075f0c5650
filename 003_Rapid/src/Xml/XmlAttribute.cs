/*
 * Holds one XML attribute as a name plus an ordered list of boxed values, and writes it as
 * name="v1 v2 …". Values come in through the Add overloads. A string given to Add(string) is split
 * on spaces, numbers are stored as they are, point types replace the whole list with their
 * components, another attribute is merged, and enums are stored by name. The Try readers look up a
 * position and return the value directly when it is already boxed as the wanted type. Otherwise
 * they convert its filtered text, returning 0 or false when the index is out of range or the
 * conversion throws.
 */
namespace Rapid.Xml
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;

	// This should be represented as:
	// <attrib-reference name="value"/>
	// <attrib-reference name="val1 val2 val3..."/>
	public sealed class XmlAttribute : IEnumerable
	{
		public string           Name       { get; set; }
		/// <summary>
		/// The list is created by Clear, and every constructor calls Clear before adding, so Add
		/// never meets a null list.
		/// </summary>
		public List<object>     Values     { get; private set; }

		public                  XmlAttribute() { Name = string.Empty; Clear(); }
		public                  XmlAttribute( string name ) { Name = name; Clear(); }

		/// <summary>
		/// The value's static type is object, so Add(object) is chosen: a string passed here is
		/// stored as one entry, not split on spaces.
		/// </summary>
		public                  XmlAttribute( string name, object val ) { Name = name; Clear(); Add( val ); }
		public                  XmlAttribute( string name, object[] values ) { Name = name; Clear(); Add( values ); }
		public                  XmlAttribute( string name, object a, object b ) { Name = name; Clear(); Add( a ); Add( b ); }
		public                  XmlAttribute( string name, object a, object b, object c ) { Name = name; Clear(); Add( a ); Add( b ); Add( c ); }

		/// <summary>
		/// Null gives an empty string, and other non-strings are formatted with the invariant
		/// culture. The text is then passed to StringTools.FilterSingleSequence with digits, dot,
		/// comma and minus, and the Try readers convert its result.
		/// </summary>
		public static string    GetNumberFriendlyString( object v ) { if( v == null ) return string.Empty; var str = v as string; if( str == null ) str = Convert.ToString( v, CultureInfo.InvariantCulture ); return StringTools.FilterSingleSequence( str, "0123456789.,-" ); }
		public static readonly char[] VariableSeparator = { '=' };

		public bool             IsEmpty { get { return Values.Count <= 0; } }
		public int              Count { get { return Values.Count; } }

		/// <summary>
		/// With two or more entries they are joined with spaces. One entry gives its ToString, and
		/// no entries give "".
		/// </summary>
		public string           Value { get { return CombinedValues(); } }
		public int              ValueInt { get { return TryGetInt(); } }
		public byte             ValueByte { get { return TryGetByte(); } }
		public float            ValueFloat { get { return TryGetFloat(); } }
		public bool             ValueBool { get { return TryGetBool(); } }

		/// <summary>
		/// Missing positions read as 0, so a list holding only "5" yields (5, 0). The setter clears
		/// the list first, so any earlier entries are lost.
		/// </summary>
		public Point2           ValuePoint2 { get { return new Point2( TryGetInt( 0 ), TryGetInt( 1 ) ); } set { Values.Clear(); Values.Add( value.x ); Values.Add( value.y ); } }
		public Point3           ValuePoint3 { get { return new Point3( TryGetInt( 0 ), TryGetInt( 1 ), TryGetInt( 2 ) ); } set { Values.Clear(); Values.Add( value.x ); Values.Add( value.y ); Values.Add( value.z ); } }
		public Point4           ValuePoint4 { get { return new Point4( TryGetInt( 0 ), TryGetInt( 1 ), TryGetInt( 2 ), TryGetInt( 3 ) ); } set { Values.Clear(); Values.Add( value.x ); Values.Add( value.y ); Values.Add( value.z ); Values.Add( value.w ); } }
		/// <summary>
		/// Stores Min.x, Min.y, Width, Height in that order, and the getter hands the same four
		/// positions to the constructor.
		/// </summary>
		public PointRect2       ValuePointRect2 { get { return new PointRect2( TryGetInt( 0 ), TryGetInt( 1 ), TryGetInt( 2 ), TryGetInt( 3 ) ); } set { Values.Clear(); Values.Add( value.Min.x ); Values.Add( value.Min.y ); Values.Add( value.Width ); Values.Add( value.Height ); } }

		public bool             IndexInRange( int index ) { return index >= 0 && index < Values.Count; }
		/// <summary>
		/// Returns null rather than throwing for an out-of-range index.
		/// </summary>
		public object           Get( int index = 0 ) { return IndexInRange( index ) ? Values[index] : null; }

		public object this[int index]
		{
			get { return Get( index ); }
			// Out-of-range writes are ignored silently, so the indexer cannot append.
			set { if( IndexInRange( index ) ) Values[index] = value; }
		}

		public IEnumerator      GetEnumerator() { return ( (IEnumerable)Values ).GetEnumerator(); }

		public void             Clear() { if( Values == null ) Values = new List<object>(); else Values.Clear(); }
		/// <summary>
		/// Indexes the list directly, so unlike the Try readers an out-of-range position throws.
		/// </summary>
		public string           GetNumberFriendlyString( int position ) { return GetNumberFriendlyString( Values[position] ); }
		public int              TryGetInt( int position = 0 ) 
		{
			if( IndexInRange( position ) )
			{
				var val = Values[position];
				// Only a boxed int takes this shortcut. A boxed long, double or string goes
				// through the text path below.
				if( ( val as int? ) != null )
					return (int)val;
				int integer = 0;
				// Convert.ToInt32(string) uses the current culture and rejects fractional text.
				// Any exception is swallowed, leaving 0.
				try { integer = Convert.ToInt32( GetNumberFriendlyString( val ) ); } catch { }
				return integer;
			}
			return 0;
		}
		public long             TryGetLong( int position = 0 )
		{
			if( IndexInRange( position ) )
			{
				var val = Values[position];
				if( ( val as long? ) != null )
					return (long)val;
				long integer = 0;
				try { integer = Convert.ToInt64( GetNumberFriendlyString( val ) ); } catch { }
				return integer;
			}
			return 0;
		}
		public float            TryGetFloat( int position = 0 ) 
		{
			if( IndexInRange( position ) )
			{
				var val = Values[position];
				if( ( val as float? ) != null )
					return (float)val;
				float floating = 0;
				// Uses the invariant culture, matching how ToString writes values, so "1.5" reads
				// back as 1.5 whatever the machine locale.
				try { floating = Convert.ToSingle( GetNumberFriendlyString( val ), CultureInfo.InvariantCulture ); } catch { }
				return floating;
			}
			return 0;
		}
		public double           TryGetDouble( int position = 0 ) 
		{
			if( IndexInRange( position ) )
			{
				var val = Values[position];
				if( ( val as double? ) != null )
					return (double)val;
				double floating = 0;
				try { floating = Convert.ToDouble( GetNumberFriendlyString( val ), CultureInfo.InvariantCulture ); } catch { }
				return floating;
			}
			return 0;
		}
		public bool             TryGetBool( int position = 0 )
		{
			if( IndexInRange( position ) )
			{
				var val = Values[position];
				if( ( val as bool? ) != null )
					return (bool)val;
				bool boolean = false;
				// Convert.ToBoolean accepts "true"/"False" in any case, and non-zero numbers as
				// true. A string such as "1" makes it throw, so the integer fallback turns "1"
				// into true and "0" into false. If both fail, the result is false.
				try { boolean = Convert.ToBoolean( val ); } catch { try { return ( Convert.ToInt32( GetNumberFriendlyString( val ) ) != 0 ); } catch { } }
				return boolean;
			}
			return false;
		}
		public byte             TryGetByte( int position = 0 )
		{
			if( IndexInRange( position ) )
			{
				var val = Values[position];
				if( ( val as byte? ) != null )
					return (byte)val;
				byte b = 0;
				// Convert.ToByte overflows outside 0–255, so "300" or "-1" yields 0.
				try { b = Convert.ToByte( GetNumberFriendlyString( val ) ); } catch { }
				return b;
			}
			return 0;
		}
		/// <summary>
		/// Parses the combined Value, so an attribute holding "1 2" fails even though each entry is
		/// an integer.
		/// </summary>
		public bool             IsInteger( out int number ) { return int.TryParse( Value, out number ); }
		/// <summary>
		/// Splits on single spaces, so "a  b" adds "a", "" and "b". A null string throws.
		/// </summary>
		public void             Add( string   val ) { var vs = val.Split( ' ' ); foreach( var v in vs ) Values.Add( v ); }
		public void             Add( double   val ) { Values.Add( val ); }
		public void             Add( float    val ) { Values.Add( val ); }
		public void             Add( long     val ) { Values.Add( val ); }
		public void             Add( ulong    val ) { Values.Add( val ); }
		public void             Add( int      val ) { Values.Add( val ); }
		public void             Add( uint     val ) { Values.Add( val ); }
		public void             Add( short    val ) { Values.Add( val ); }
		public void             Add( ushort   val ) { Values.Add( val ); }
		public void             Add( byte     val ) { Values.Add( val ); }
		public void             Add( sbyte    val ) { Values.Add( val ); }
		/// <summary>
		/// Null is skipped. Adding a point type goes through its setter, which clears the list, so
		/// earlier values are discarded. Any type not listed below throws.
		/// </summary>
		public void             Add( object   val ) { if( val == null ) return; 
														if( val as XmlAttribute != null )					{ Merge( val as XmlAttribute ); }
														else if( val as string != null )					{ Values.Add( val ); }
														else if( val is Point2 )							{ ValuePoint2 = (Point2)val; }
														else if( val is Point3 )							{ ValuePoint3 = (Point3)val; }
														else if( val is Point4 )							{ ValuePoint4 = (Point4)val; }
														else if( val is PointRect2 )						{ ValuePointRect2 = (PointRect2)val; }
														else if( BuiltInTypes.IsNumericBuiltIn( val ) )		{ Values.Add( val ); }
														else if( val as Enum != null )						{ Values.Add( val.ToString() ); }
														else { throw new Exception( "Serialization of classes is part of Rapid.Reflection. Please use methods defined in Rapid.Reflection." ); }
													  }
		public void             Add( object[] values ) { foreach( var o in values ) Add( o );}
		/// <summary>
		/// Each element is boxed and routed through Add(object). For example, an int[] {1, 2} adds
		/// two int entries.
		/// </summary>
		public void             Add( Array values ) { foreach( var o in values ) Add( o ); }
		/// <summary>
		/// Each value is typed as object, so it re-enters Add(object): strings are kept whole and
		/// point types are not re-expanded.
		/// </summary>
		public void             Merge( XmlAttribute other ) { foreach( var v in other ) Add( v ); }
		/// <summary>
		/// Clears before merging, so the result holds only the other attribute's values under its
		/// name.
		/// </summary>
		public void             Overwrite( XmlAttribute other ) { Name = other.Name; Values.Clear(); Merge( other ); }
		public override string  ToString() { var builder = new StringBuilder(); ToString( ref builder ); return builder.ToString(); }
		/// <summary>
		/// Writes name="v1 v2 …", using each value's text in the invariant culture, which the number readers parse back.
		/// </summary>
		public void             ToString( ref StringBuilder builder ) { builder.Append( Name ); builder.Append( "=\"" ); for( int i = 0; i < Values.Count; i++ ) { if( i > 0 ) builder.Append( ' ' ); builder.Append( Convert.ToString( Values[i], CultureInfo.InvariantCulture ) ); } builder.Append( "\"" ); }
		/// <summary>
		/// Indents with the given number of tabs, then writes the same text as ToString.
		/// </summary>
		public void             Cascade( int tabs, ref StringBuilder builder ) { for( int i = 0; i < tabs; i++ ) builder.Append( "\t" ); ToString( ref builder ); }
		public string           CombinedValues() { return CombinedValues( ' ' ); }
		/// <summary>
		/// Joins with StringBuilder.Append, which formats with the current culture, unlike
		/// ToString's invariant culture. For example, ["1","2","3"] with ',' gives "1,2,3". A
		/// single entry or an empty list falls back to TryGetValue.
		/// </summary>
		public string           CombinedValues( char separator ) { var lastIndex = Values.Count; if( lastIndex > 1 ) { lastIndex--; var builder = new StringBuilder(); for( int i = 0; i < Values.Count; i++ ) { builder.Append( Values[i] ); if( i < lastIndex ) builder.Append( separator ); } return builder.ToString(); } else return TryGetValue(); }
		/// <summary>
		/// Enum.Parse receives the whole combined Value and throws when it names no member of t.
		/// </summary>
		public T                GetEnum<T>( Type t ) { return (T)Enum.Parse( t, Value ); }
		public string           TryGetValue( int position = 0 ) { return IndexInRange( position ) ? Values[position].ToString() : ""; }
		public object[]         ToArray() { return Values.ToArray(); }
		/// <summary>
		/// Returns null, not an empty array, when there are no values.
		/// </summary>
		public string[]         ToStringArray() { if( Values.Count <= 0 ) return null; var vals = new string[Values.Count]; for( int i = 0; i < Values.Count; i++ ) vals[i] = Values[i].ToString(); return vals; }
	}
}
