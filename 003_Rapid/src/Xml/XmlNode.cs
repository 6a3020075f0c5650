/*
 * Represents an element of an in-memory XML tree: a name, a text value, an ordered list of
 * attributes and an ordered list of child nodes, with helpers to look up, build and merge them and
 * to write them as text. All lookups are linear scans of the two public lists that return the
 * first match by name. ToString walks the tree recursively and calls NodeString for each opening
 * tag, following each node's layout flags, while Cascade writes an indented outline without
 * brackets. When sorting flags are set, writing text also reorders the Attributes and Children
 * lists in place.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Rapid;

namespace Rapid.Xml
{
    public sealed class XmlNode :
        IEnumerable<XmlNode>
    {
        /// <summary>
        /// Orders attributes by name with String.CompareTo, which compares using the current
        /// culture.
        /// </summary>
        static internal int DefaultCompareAttributes(XmlAttribute a, XmlAttribute b)
        {
            return a.Name.CompareTo(b.Name);
        }

        /// <summary>
        /// Orders nodes by child count first and by name only on a tie, so "zeta" with 0 children
        /// sorts before "alpha" with 3 children.
        /// </summary>
        static internal int DefaultCompareNodes(XmlNode a, XmlNode b)
        {
            if (a.Count < b.Count)
                return -1;
            else if (b.Count < a.Count)
                return 1;
            else
                return a.Name.CompareTo(b.Name);
        }

        private String _name;
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private String _valueString;
        ///<summary>Text value of the node</summary>
        public String ValueString
        {
            get { return _valueString; }
            set { _valueString = value; }
        }

        private List<XmlAttribute> _attributes;
        public List<XmlAttribute> Attributes
        {
            get { return _attributes; }
            set { _attributes = value; }
        }

        private List<XmlNode> _children;
        public List<XmlNode> Children
        {
            get { return _children; }
            set { _children = value; }
        }

        /// <summary>
        /// Bit flags read through GetLayoutFlag; NodeString and ToString check them when writing
        /// text.
        /// </summary>
        private XmlLayoutOptions _layout;
        public XmlLayoutOptions LayoutOptions
        {
            get { return _layout; }
            set { _layout = value; }
        }

        #region Constructors
        public XmlNode()
        {
            this.LayoutOptions = XmlLayoutOptions.Auto;

            // Every constructor that does not chain must call Clear, because Clear is what creates
            // the attribute and child lists; Clear leaves LayoutOptions alone, so it is set
            // beforehand.
            Clear();
        }

        public XmlNode(String name)
        {
            this.LayoutOptions = XmlLayoutOptions.Auto;

            Clear();

            // Set after Clear, because Clear resets the name to "Undefined".
            Name = name;
        }

        public XmlNode(String name, XmlLayoutOptions layout)
            : this(name)
        {
            // The chained constructor has already set Auto; this replaces it with the given
            // layout.
            this.LayoutOptions = layout;
        }

        public XmlNode(String name, IEnumerable<XmlAttribute> attributes)
            : this(name)
        {
            this.LayoutOptions = XmlLayoutOptions.Auto;

            // Attributes are appended as given, with no check for duplicate names.
            Attributes.AddRange(attributes);
        }

        public XmlNode(String name, XmlAttribute a)
            : this(name)
        {
            this.LayoutOptions = XmlLayoutOptions.Auto;

            Attributes.Add(a);
        }

        public XmlNode(String name, XmlAttribute a1, XmlAttribute a2)
            : this(name)
        {
            this.LayoutOptions = XmlLayoutOptions.Auto;

            Attributes.Add(a1);
            Attributes.Add(a2);
        }

        public XmlNode(String name, XmlAttribute a1, XmlAttribute a2, XmlAttribute a3)
            : this(name)
        {
            this.LayoutOptions = XmlLayoutOptions.Auto;

            Attributes.Add(a1);
            Attributes.Add(a2);
            Attributes.Add(a3);
        }

        public XmlNode(XmlNode copy)
        {
            this.LayoutOptions = XmlLayoutOptions.Auto;

            Clear();

            this.Name = copy.Name;

            // Merge adds the source's attribute and child objects themselves, so the new node
            // shares them with copy and an edit to a shared child shows in both trees; the value
            // text and layout options are not taken over.
            Merge(copy);
        }

        public static explicit operator XmlNode(XmlCollection collection)
        {
            // Casting an XmlCollection to XmlNode yields its Root node.
            return collection.Root;
        }
        #endregion

        #region Properties
        public int Count { get { return Children.Count; } }
        public int AttributesCount { get { return Attributes.Count; } }
        public bool HasAttributes { get { return Attributes.Count > 0; } }
        public bool HasChildren { get { return Children.Count > 0; } }
        public bool HasValue { get { return ValueString.Length > 0; } }
        public bool IsEmpty { get { return !HasAttributes && !HasChildren && !HasValue; } }
        public bool IsDeclarator
        {
            get
            {
                // A name starting with '?', such as "?xml", marks a declarator; it is written with
                // '?' at both ends and has no end tag.
                return !string.IsNullOrEmpty(Name) && Name[0] == '?';
            }
        }
        #endregion

        #region Indexers
        public XmlNode this[int index]
        {
            get { return Children[index]; }
            set { Children[index] = value; }
        }

        public XmlAttribute this[String attribute]
        {
            get { return GetAttribute(attribute); }
            set
            {
                // Removal uses the indexer key, not value.Name, and the new attribute goes to the
                // end of the list instead of the old one's place.
                TryRemoveAttribute(attribute);
                Attributes.Add(value);
            }
        }
        #endregion

        #region GetEnumerator
        /// <summary>
        /// Returning the List struct enumerator lets foreach over a node skip the boxed interface
        /// enumerator; the explicit interface versions serve IEnumerable callers such as LINQ.
        /// </summary>
        public List<XmlNode>.Enumerator GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        System.Collections.Generic.IEnumerator<XmlNode> System.Collections.Generic.IEnumerable<XmlNode>.GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Children.GetEnumerator();
        }
        #endregion

        #region LayoutOptions
        public bool GetLayoutFlag(XmlLayoutOptions flag)
        {
            // A flag made of several bits counts as set only when all of its bits are set.
            return (LayoutOptions & flag) == flag;
        }

        public void SetLayoutFlag(XmlLayoutOptions flag, bool on)
        {
            // Switches only the given flag's bits, leaving the other flags as they were.
            LayoutOptions = on ?
                LayoutOptions | flag :
                LayoutOptions & ~flag;
        }
        #endregion

        #region Clear nodes
        public void Clear()
        {
            this.Name = "Undefined";
            this.ValueString = "";

            // Lists are created when still null, as on a fresh object during construction, and
            // otherwise emptied in place, so references to them stay valid.
            if (Attributes == null)
                this.Attributes = new List<XmlAttribute>();
            else
                this.Attributes.Clear();

            if (Children == null)
                this.Children = new List<XmlNode>();
            else
                this.Children.Clear();
        }
        #endregion

        #region CountChildrenRecursive
        /// <summary>
        /// Counts all descendants, not the node itself: a root with two children, one of which has
        /// three children, gives 2 + 3 = 5.
        /// </summary>
        public int CountChildrenRecursive()
        {
            int count = Children.Count;

            for (int i = 0; i < Children.Count; i++)
                count += this.GetChild(i).CountChildrenRecursive();

            return count;
        }

        /// <summary>
        /// Counts childless descendants; the same tree gives 1 + 3 = 4, and a node with no children
        /// returns 0.
        /// </summary>
        public int CountEndNodesRecursive()
        {
            int count = 0;

            for (int i = 0; i < Children.Count; i++)
            {
                var child = this.GetChild(i);

                if (child.Count == 0)
                    ++count;
                else
                    count += child.CountEndNodesRecursive();
            }

            return count;
        }

        public int CountChildrenRecursiveByAttribute(string requiredAttribute)
        {
            // Unlike the other counters, this one includes the node itself, scoring 1 when it has
            // the attribute before adding each subtree's total.
            int count = TryGetAttribute(requiredAttribute) == null ? 0 : 1;

            for (int i = 0; i < Children.Count; i++)
            {
                count += this.GetChild(i).CountChildrenRecursiveByAttribute(requiredAttribute);
            }

            return count;
        }
        #endregion

        #region Add
        public void Add(XmlNode child)
        {
            // Null children are ignored; duplicate names and repeated adds of the same instance
            // are not checked.
            if (child == null)
                return;

            Children.Add(child);
        }

        public XmlNode CreateChild(String nodeName)
        {
            // The new child starts with Auto layout and is returned so the caller can fill it in.
            XmlNode child = new XmlNode(nodeName);
            Children.Add(child);

            return child;
        }
        #endregion

        #region Merge
        public void Merge(XmlNode node)
        {
            Merge(node, false);
        }

        /// <summary>
        /// An attribute already present, as found by List.IndexOf with the attribute type's
        /// equality, is kept unless overwriteAttributes is true, in which case Overwrite is called
        /// on the existing one; others are appended. Children are always appended, even when a
        /// child of the same name exists.
        /// </summary>
        public void Merge(XmlNode node, bool overwriteAttributes)
        {
            int index;
            foreach (XmlAttribute a in node.Attributes)
            {
                index = Attributes.IndexOf(a);

                if (index >= 0)
                {
                    if (overwriteAttributes)
                        Attributes[index].Overwrite(a);
                }
                else
                    Attributes.Add(a);
            }

            index = 0;
            for (; index < node.Count; ++index)
                Add(node.GetChild(index));
        }
        #endregion

        #region IndexOf
        /// <summary>
        /// Returns the position of the first child with exactly this name, or -1; the position fits
        /// the int indexer and GetChild.
        /// </summary>
        public int IndexOf(string name)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Children[i].Name == name)
                    return i;
            }

            return -1;
        }
        #endregion

        #region GetChild
        public XmlNode GetChild(int pos)
        {
            return Children[pos];
        }
        #endregion

        #region FindChild
        public XmlNode FindChild(String type)
        {
            for (int i = 0; i < Count; i++)
            {
                if (GetChild(i).Name == type)
                    return GetChild(i);
            }

            // Throws when no child matches; TryFindChild returns null or false instead.
            throw new Exception("Could not find child \"" + type + "\"!");
        }
        #endregion

        #region TryFindChild
        public XmlNode TryFindChild(String name)
        {
            for (int i = 0; i < Count; i++)
            {
                if (GetChild(i).Name == name)
                    return GetChild(i);
            }
            return null;
        }

        public bool TryFindChild(String name, out XmlNode node)
        {
            node = null;

            for (int i = 0; i < Count; i++)
            {
                if (GetChild(i).Name == name)
                {
                    node = GetChild(i);
                    return true;
                }
            }
            return false;
        }

        public bool TryFindChild(String name, String attribute, String attributeValue, out XmlNode node)
        {
            return TryFindChild(name, attribute, attributeValue, out node, false, 0);
        }

        public bool TryFindChild(String name, String attribute, String attributeValue, out XmlNode node, bool recursive)
        {
            return TryFindChild(name, attribute, attributeValue, out node, recursive, 0);
        }

        /// <summary>
        /// First scans direct children from startpos; only if none matches and recursive is set
        /// does it search inside each child from startpos in turn. Nested searches always begin at
        /// 0, so startpos limits the first level only: with startpos 2, children 0 and 1 and their
        /// subtrees are skipped.
        /// </summary>
        public bool TryFindChild(String name, String attribute, String attributeValue, out XmlNode node, bool recursive, int startpos)
        {
            node = null;
            XmlNode child = null;
            XmlAttribute attr = new XmlAttribute();

            for (int i = startpos; i < Children.Count; ++i)
            {
                child = GetChild(i);

                if (child.Name == name)
                {
                    attr = child.TryGetAttribute(attribute);

                    // A child matches when its attribute exists, is not empty, and its first
                    // value, read with TryGetValue(0), equals attributeValue as a string.
                    if (attr != null && !attr.IsEmpty &&
                        attr.TryGetValue(0) == attributeValue)
                    {
                        node = child;
                        return true;
                    }
                }
            }

            //Recursive
            if (recursive)
            {
                child = null;
                for (int i = startpos; i < this.Count; ++i)
                {
                    // The five-argument overload passes startpos 0 and keeps recursion on, so any
                    // match inside child i's subtree is returned before later children are
                    // searched.
                    if (this.GetChild(i).TryFindChild(
                        name,
                        attribute,
                        attributeValue,
                        out child,
                        true))
                    {
                        node = child;
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region Attributes

        #region GetAttribute
        public XmlAttribute GetAttribute(String name)
        {
            try
            {
                for (int i = 0; i < Attributes.Count; i++)
                {
                    if (Attributes[i].Name == name)
                        return Attributes[i];
                }
            }
            catch { }
            // The message includes this node's opening tag from NodeString, which may reorder the
            // attributes when SortAttributes is set.
            throw new Exception("Could not find attribute \"" + name + "\" in " + NodeString());
        }
        #endregion

        #region TryGetAttribute
        public XmlAttribute TryGetAttribute(String name)
        {
            // Accepts a null list and skips null entries, returning the first attribute with the
            // name.
            if (Attributes != null)
            {
                for (int i = 0; i < Attributes.Count; ++i)
                {
                    XmlAttribute attribute = Attributes[i];

                    if (attribute != null && attribute.Name == name)
                        return attribute;
                }
            }

            return null;
        }

        public bool TryGetAttribute(String name, out XmlAttribute attribute)
        {
            attribute = TryGetAttribute(name);
            return attribute != null;
        }

        public String TryGetAttributeString(String name, String defaultVal)
        {
            var attribute = TryGetAttribute(name);
            return attribute != null ? attribute.Value : defaultVal;
        }

        public int TryGetAttributeInt(String name, int defaultVal)
        {
            var attrib = TryGetAttribute(name);
            // Like the other typed getters, defaultVal applies only when the attribute is missing;
            // a present attribute always yields the conversion of its first value, here
            // TryGetInt(0).
            return attrib != null ? attrib.TryGetInt(0) : defaultVal;
        }

        public long TryGetAttributeLong(String name, long defaultVal)
        {
            var attrib = TryGetAttribute(name);
            return attrib != null ? attrib.TryGetLong(0) : defaultVal;
        }

        public float TryGetAttributeFloat(String name, float defaultVal)
        {
            var attrib = TryGetAttribute(name);
            return attrib != null ? attrib.TryGetFloat(0) : defaultVal;
        }

        public double TryGetAttributeDouble(String name, double defaultVal)
        {
            var attrib = TryGetAttribute(name);
            return attrib != null ? attrib.TryGetDouble(0) : defaultVal;
        }

        public bool TryGetAttributeBool(String name, bool defaultVal)
        {
            var attrib = TryGetAttribute(name);
            return attrib != null ? attrib.TryGetBool(0) : defaultVal;
        }

        public T TryGetAttributeEnum<T>(String name, Type enumType, T defaultVal)
        {
            var attrib = TryGetAttribute(name);
            // A present attribute is converted with GetEnum<T>, using enumType.
            return attrib != null ? attrib.GetEnum<T>(enumType) : defaultVal;
        }
        #endregion

        #region TryRemoveAttribute
        public void TryRemoveAttribute(String name)
        {
            // Removes attributes with the given name from the list in place; nothing changes when
            // none match.
            for (int i = 0; i < Attributes.Count; i++)
            {
                if (Attributes[i].Name == name)
                    Attributes.RemoveAt(i);
            }
        }
        #endregion

        #region HasAttribute
        ///<param name="name">Attribute name</param>
        ///<returns>Returns true if node has attribute.</returns>
        public bool HasAttribute(String name)
        {
            return Attributes.FindIndex(a => a.Name == name) >= 0;
        }
        #endregion

        #region CreateAttribute
        public XmlAttribute CreateAttribute(String name)
        {
            XmlAttribute attribute;

            // An existing attribute of that name is cleared and reused, so it keeps its place and
            // identity and any other holder of that object sees it emptied; otherwise a new one is
            // appended.
            if (this.TryGetAttribute(name, out attribute))
            {
                attribute.Clear();
                return attribute;
            }
            else
            {
                attribute = new XmlAttribute(name);
                Attributes.Add(attribute);
                return attribute;
            }
        }

        public XmlAttribute CreateAttribute(String name, Object value)
        {
            XmlAttribute attribute = CreateAttribute(name);
            // The value overloads build on this, adding values in argument order, so
            // CreateAttribute("pos", 1, 2) replaces any old values of pos with 1 and 2.
            attribute.Add(value);

            return attribute;
        }

        public XmlAttribute CreateAttribute(String name, Object value1, Object value2)
        {
            XmlAttribute attribute = CreateAttribute(name);
            attribute.Add(value1);
            attribute.Add(value2);

            return attribute;
        }

        public XmlAttribute CreateAttribute(String name, Object value1, Object value2, Object value3)
        {
            XmlAttribute attribute = CreateAttribute(name);
            attribute.Add(value1);
            attribute.Add(value2);
            attribute.Add(value3);

            return attribute;
        }

        public XmlAttribute CreateAttribute(String name, Object value1, Object value2, Object value3, Object value4)
        {
            XmlAttribute attribute = CreateAttribute(name);
            attribute.Add(value1);
            attribute.Add(value2);
            attribute.Add(value3);
            attribute.Add(value4);

            return attribute;
        }

        public XmlAttribute CreateAttribute(String name, Object value1, Object value2, Object value3, Object value4, Object value5)
        {
            XmlAttribute attribute = CreateAttribute(name);

            attribute.Add(value1);
            attribute.Add(value2);
            attribute.Add(value3);
            attribute.Add(value4);
            attribute.Add(value5);

            return attribute;
        }

        public XmlAttribute CreateAttribute<T>(String attribute_name, T[] values)
        {
            XmlAttribute attribute = CreateAttribute(attribute_name);

            attribute.Add(values);

            return attribute;
        }

        public XmlAttribute CreateAttribute(String attribute_name, Object[] values)
        {
            XmlAttribute attribute = CreateAttribute(attribute_name);

            attribute.Add(values);

            return attribute;
        }

        public XmlAttribute CreateAttribute(String attribute_name, Array values)
        {
            XmlAttribute attribute = CreateAttribute(attribute_name);

            attribute.Add(values);

            return attribute;
        }

        public void SetAttribute(XmlAttribute a)
        {
            // Unlike CreateAttribute, this swaps the object: the old attribute is removed and a
            // itself is appended at the end.
            if (string.IsNullOrEmpty(a.Name))
                throw new Exception("Can't set attribute with empty name!");

            if (this.HasAttribute(a.Name))
                this.TryRemoveAttribute(a.Name);

            this.Attributes.Add(a);
        }    
        #endregion

        #endregion

        #region Layout methods
        public void SortAttributes()
        {
            // Sorts in place with the comparers above; NodeString and ToString do the same when
            // the matching layout flags are set.
            Attributes.Sort(DefaultCompareAttributes);
        }

        public void SortChildren()
        {
            Children.Sort(DefaultCompareNodes);
        }
        #endregion

        #region NodeString
        public String NodeString()
        {
            // Writes only this node's opening tag with its attributes, never its children or
            // value.
            StringBuilder str = new StringBuilder();
            NodeString(0, str);
            return str.ToString();
        }

        public void NodeString(int tabs, System.Text.StringBuilder builder)
        {
            // One attribute per line needs at least five attributes and CascadeAttributes; sorting
            // needs at least two and SortAttributes; letter groups need sorting and at least
            // twenty attributes, and apply only in one-per-line mode.
            bool separateAttributes = this.Attributes.Count >= 5 && this.GetLayoutFlag(XmlLayoutOptions.CascadeAttributes);
            bool sortAttributes = this.Attributes.Count >= 2 && this.GetLayoutFlag(XmlLayoutOptions.SortAttributes);
            bool separateGroups = sortAttributes && this.Attributes.Count >= 20;

            char prevFirstChar = '\0';
            char curFirstChar = '\0';

            if (sortAttributes)
                this.Attributes.Sort(XmlNode.DefaultCompareAttributes);

            builder.Append('<');

            bool isDeclarator = this.IsDeclarator;
            if (isDeclarator)
                builder.Append('?');

            // The stored name keeps its leading '?', so it is dropped here to avoid writing
            // "<??xml".
            builder.Append(isDeclarator ? Name.Substring(1) : Name);

            // lineBreak marks where the current output line starts for the width check; it begins
            // right after the tag name.
            int lineBreak = builder.Length;
            bool lineBreakQueue = separateAttributes;
            for (int x = 0; x < Attributes.Count; ++x)
            {
                XmlAttribute attrib = Attributes[x];

                if (separateAttributes)
                {
                    if (separateGroups)
                    {
                        curFirstChar = String.IsNullOrEmpty(attrib.Name) ? '\0' : attrib.Name[0];

                        // Inserts a blank line whenever the first letter changes between
                        // consecutive sorted attributes, e.g. between "alpha" and "beta".
                        if (prevFirstChar != '\0' && prevFirstChar != curFirstChar)
                            builder.AppendLine();

                        prevFirstChar = curFirstChar;
                    }

                    builder.AppendLine();
                    builder.Append('\t', tabs + 1);
                    attrib.ToString(ref builder);
                }
                else
                {
                    builder.Append(' ');

                    // In inline mode, once more than 50 characters have been written since the
                    // last break, the next attribute starts a new line indented one level deeper.
                    if (builder.Length - lineBreak > 50)
                    {
                        builder.AppendLine();
                        builder.Append('\t', tabs + 1);
                        lineBreak = builder.Length;

                        lineBreakQueue = true;
                    }

                    attrib.ToString(ref builder);
                }
            }

            // After any wrap, or in one-per-line mode, the closing bracket goes on its own line at
            // the node's own indentation.
            if (lineBreakQueue)
            {
                builder.AppendLine();
                builder.Append('\t', tabs);
            }

            // Declarators close with "?>"; a node without children or value that is not a
            // declarator self-closes with "/>", which ToString relies on to skip the end tag.
            if (isDeclarator)
                builder.Append('?');

            //If attribute-only node (like <base author="ABC" /> elements are used)
            if (isDeclarator || HasChildren || HasValue)
                builder.Append('>');
            else
                builder.Append("/>");
        }
        #endregion

        #region ToString
        public override string ToString()
        {
            StringBuilder str = new StringBuilder(128);
            ToString(0, str);
            return str.ToString();
        }

        /// <summary>
        /// Writes this node at indentation tabs and recurses into children at tabs + 1; the opening
        /// tag comes from NodeString, so attribute layout follows the same flags.
        /// </summary>
        public void ToString(int tabs, StringBuilder builder)
        {
            builder.Append('\t', tabs);

            NodeString(tabs, builder);

            //If declarator node finish
            if (this.IsDeclarator)
                return;

            //If has children then write them recursively
            if (this.HasChildren)
            {
                //Do we sort children before output?
                bool sortChildren = Count >= 2 && this.GetLayoutFlag(XmlLayoutOptions.SortChildren);

                //Do we separate children with empty lines?
                bool separateChildren = this.GetLayoutFlag(XmlLayoutOptions.SeparateChildren);

                char prevFirstChar = '\0';
                char curFirstChar = '\0';

                // Sorting is by child count, then name, and it reorders Children permanently.
                if (sortChildren)
                    this.Children.Sort(XmlNode.DefaultCompareNodes);

                for (int i = 0; i < this.Children.Count; ++i)
                {
                    builder.AppendLine();

                    XmlNode child = this.GetChild(i);
                    child.ToString(tabs + 1, builder);

                    // With sorting on, an extra line break follows the first child whose name
                    // starts with a letter other than the previous child's; for A1, A2, B1 it
                    // comes after B1. Sorting takes precedence, since otherwise SeparateChildren
                    // adds a blank line after every child.
                    if (sortChildren)
                    {
                        curFirstChar = String.IsNullOrEmpty(child.Name) ? '\0' : child.Name[0];

                        if (prevFirstChar != '\0' && prevFirstChar != curFirstChar)
                            builder.AppendLine();

                        prevFirstChar = curFirstChar;
                    }
                    else if (separateChildren)
                    {
                        builder.AppendLine();
                    }
                }
                // The end tag goes on its own line at this node's indentation.
                builder.AppendLine();
                builder.Append('\t', tabs);
            }
            else if (HasValue)
            {
                // The text value goes right after the opening tag, so the element stays on one
                // line.
                builder.Append(ValueString);
            }
            else
            {
                // Empty nodes that are not declarators were already closed with "/>" by
                // NodeString.
                return;
            }

            builder.Append("</");
            builder.Append(Name);
            builder.Append('>');
        }
        #endregion

        #region Cascade
        public string Cascade()
        {
            return Cascade(0);
        }

        public string Cascade(int tabs)
        {
            StringBuilder str = new StringBuilder();
            Cascade(tabs, ref str);
            return str.ToString();
        }

        /// <summary>
        /// Writes the name, then each attribute through its own Cascade and then each child, every
        /// one on a new line one tab deeper; the value text is left out.
        /// </summary>
        public void Cascade(int tabs, ref StringBuilder builder)
        {
            builder.Append('\t', tabs);
            builder.Append(Name);

            for (int i = 0; i < Attributes.Count; ++i)
            {
                builder.AppendLine();
                Attributes[i].Cascade(tabs + 1, ref builder);
            }

            if (HasChildren == true)
            {
                for (int i = 0; i < Count; ++i)
                {
                    builder.AppendLine();
                    GetChild(i).Cascade(tabs + 1, ref builder);
                }
            }
        }
        #endregion
    }
}
