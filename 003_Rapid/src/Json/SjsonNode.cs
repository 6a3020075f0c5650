/*
 * Parses key = value text into a tree of SjsonNode dictionaries and writes such trees back as
 * text. SjsonCollection.LoadData clears or creates Root, then RecursiveCollectData walks the
 * string with one index passed by ref and one StringBuilder reused for keys and strings. Each '{'
 * value opens a child node and a recursive call that returns on the matching '}'. Values are
 * stored as null, bool, string, double, double[] or SjsonNode. SjsonNode.ToString walks the same
 * tree and prints each node in either a multi-line Default layout or a single-line Packed layout,
 * which the parser picks from how deeply the node nests.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Rapid.Json
{
    /// <summary>
    /// Wraps a single root node; parsing fills that node and ToString prints it.
    /// </summary>
    public class SjsonCollection
    {
        public SjsonNode Root;

        public SjsonCollection()
        {
            Root = new SjsonNode();
        }

        /// <summary>
        /// Root is stored as given; a null root is replaced by a new node on the next LoadData, but
        /// ToString throws NullReferenceException before that.
        /// </summary>
        public SjsonCollection(SjsonNode root)
        {
            Root = root;
        }

        public override string ToString()
        {
            return Root.ToString();
        }

        /// <summary>
        /// A parse error throws with the input and line information in the message. Values read
        /// before the error stay in Root, because Root was cleared first.
        /// </summary>
        public void LoadData(string datastring)
        {
            CollectParsedData(datastring);
        }

        private void CollectParsedData(string data)
        {
            // Root is reused rather than replaced, so references to it taken before LoadData see
            // the new contents.
            Root = (Root == null ? new SjsonNode() : Root);
            Root.Clear();

            // Inputs shorter than three characters leave Root empty; the shortest pair, such as
            // "a=1", has three.
            if (data.Length < 3)
            {
                return;
            }

            StringBuilder builder = new StringBuilder(256);

            int i = 0;

            // The root level has no opening brace, so the top-level call ends at the end of the
            // data or at a stray '}', and anything after that '}' is ignored.
            RecursiveCollectData(ref data, ref i, builder, Root);
        }

        /// <summary>
        /// Reads key = value pairs into node until a matching '}' or the end of the data; i is
        /// shared across recursion so each child goes on from where its parent stopped. A child
        /// returns with i on its '}', which the parent's ++i steps past.
        /// </summary>
        private static void RecursiveCollectData(ref string data, ref int i, StringBuilder builder, SjsonNode node)
        {
            // keyValCount counts the keys read into this node, including a last key whose value is
            // cut off by the end of input; it decides the layout on '}'.
            int keyValCount = 0;
            int charCount = 0;
            int len = data.Length;

            while (i < len)
            {
                char c = data[i];

                // Whitespace is tested before control characters because newlines and tabs are
                // both; any other control character, such as NUL, throws below.
                if (char.IsWhiteSpace(c))
                {
                    // Skip whitespace
                    ++i;
                    continue;
                }

                if (char.IsControl(c))
                {
                    throw new Exception("Invalid (Non numeric/alphabetic) character detected when parsing SJSON string: \n" + data + "At line " + StringTools.LineInfoAtIndex(data, i)+"\n");
                }

                if (c == '}')
                {
                    // A node with keys gets Default layout only when one of its child nodes has
                    // children of its own: in a = { b = { c = { d = 1 } } }, a gets Default while
                    // b and c get Packed.
                    node.Layout = keyValCount > 0 ?
                        (node.HasSubChildNodes ? SjsonNodeLayout.Default : SjsonNodeLayout.Packed) :
                        (charCount > 5 ? SjsonNodeLayout.Default : SjsonNodeLayout.Packed);

                    return;
                }

                // Set the current node name
                if (!char.IsLetter(c))
                {
                    // Keys must start with a letter and go on with letters or digits only, so
                    // names such as my_key or a-b throw.
                    throw new Exception("Forbidden to start SJSON node name (input='"+c+"') with anything but a letter in string:\n" + data + "At line " + StringTools.LineInfoAtIndex(data, i) + "\n");
                }

                builder.Append(c);
                ++i;

                for (; i < len; ++i)
                {
                    c = data[i];
                    if (char.IsWhiteSpace(c))
                    {
                        break;
                    }
                    if (c == '=')
                    {
                        // Steps back so the ++i after the key lands on this '=' and the search
                        // loop below finds it at once, as in "a=1".
                        --i;
                        break;
                    }
                    if (char.IsControl(c))
                    {
                        throw new Exception("Invalid (Non numeric/alphabetic) character detected when parsing SJSON string: \n" + data + "At line " + StringTools.LineInfoAtIndex(data, i)+"\n");
                    }
                    if (!char.IsLetterOrDigit(c))
                    {
                        throw new Exception("Invalid character '"+c+"' detected when parsing SJSON string:\n" + data + "At line " + StringTools.LineInfoAtIndex(data, i) + "\n");
                    }
                    builder.Append(c);
                }

                if (builder.Length == 0)
                {
                    ++i;
                    continue;
                }

                string key = builder.ToString();
                // Emptied here because the same builder collects the text of a string value.
                builder.Length = 0;
                ++keyValCount;
                ++i;

                // Expect assignment operator, skip potential whitespaces
                for (; i < len; ++i)
                {
                    c = data[i];
                    if (char.IsControl(c))
                    {
                        throw new Exception("Invalid (Non numeric/alphabetic) character detected when parsing SJSON string: \n" + data + "At line " + StringTools.LineInfoAtIndex(data, i)+"\n");
                    }
                    if (c == '=')
                    {
                        break;
                    }
                    if (!char.IsWhiteSpace(c))
                    {
                        // Anything other than whitespace between the key and '=' throws, so "a b =
                        // 1" fails at 'b'.
                        throw new Exception("Unexpeced char '"+c+"' was expecting '=' when parsing SJSON string: \n" + data + "At line " + StringTools.LineInfoAtIndex(data, i)+"\n");
                    }
                }

                // Steps past the '='. If the input ends here, or only whitespace follows, the key
                // gets no value and the method returns without setting Layout.
                ++i;

                if (i >= len) // Sanity 
                {
                    return;
                }

                // Skip whitespaces and check again
                while (i < len && char.IsWhiteSpace(data[i]))
                {
                    ++i;
                }

                if (i >= len) // Sanity 
                {
                    return;
                }

                // Newlines count as whitespace in the skip above, so a value may sit on a line
                // below its key.
                c = data[i];

                if (char.IsControl(c))
                {
                    throw new Exception("Invalid (Non numeric/alphabetic) character detected when parsing SJSON string: \n" + data + "\nAt line " + StringTools.LineInfoAtIndex(data, i));
                }

                // Each branch stores its value through Dictionary.Add, which throws
                // ArgumentException when a key repeats within the same node.
                switch (c)
                {
                    default:
                        {
                            // Words other than numbers, strings or nodes are matched without
                            // regard to case; i stops on the last letter of a known word, while
                            // an unknown one skips the rest of its line.
                            if (StringTools.MatchAnyCase(data, i, "false"))
                            {
                                node.Values.Add(key, false);
                                i += 4;
                            }
                            else if (StringTools.MatchAnyCase(data, i, "true"))
                            {
                                node.Values.Add(key, true);
                                i += 3;
                            }
                            else if (StringTools.MatchAnyCase(data, i, "null"))
                            {
                                node.Values.Add(key, null);
                                i += 3;
                            }
                            else
                            {
                                // Any other value, such as an unquoted word or "+5", stores
                                // nothing for the key.
                                ReadValueCollection(ref data, ref i, builder, node);
                            }
                            break;
                        }

                    case '{':
                        {
                            // The child is added before it is filled, so if parsing throws partway
                            // through the child, the child stays in the tree with whatever it had
                            // read.
                            var child = new SjsonNode();
                            node.Add(key, child);
                            // Steps past '{'. An unclosed '{' lets the child read to the end of
                            // input, and then the parent loop ends as well.
                            ++i;
                            RecursiveCollectData(ref data, ref i, builder, child);
                            break;
                        }

                    case '[':
                        {
                            throw new NotSupportedException("Arrays are not supported when parsing SJSON string.");
                        }

                    case '"': // String start found! Collect string until end.
                        {
                            // There is no escape sequence: the first '"' ends the string. A
                            // newline or other control character inside the quotes throws, so a
                            // string must stay on one line.
                            bool foundString = false;

                            ++i;

                            for (; i < len; ++i)
                            {
                                c = data[i];
                                if (char.IsControl(c))
                                {
                                    throw new Exception("Invalid (Non numeric/alphabetic) character detected when parsing SJSON string: \n" + data + "\nAt line " + StringTools.LineInfoAtIndex(data, i));
                                }
                                if (c == '\"')
                                {
                                    foundString = true;
                                    break;
                                }
                                builder.Append(c);
                            }

                            if (foundString)
                            {
                                string str = builder.ToString();
                                builder.Length = 0;
                                node.Values.Add(key, str);
                                // i stays on the closing quote; the loop's final ++i moves past it.
                            }
                            else
                            {
                                throw new Exception("No end of string character found (\") when parsing string: " + key + " = " + builder.ToString());
                            }
                            break;
                        }

                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                    case '.':
                    case '-':
                        {
                            double d;
                            if (!StringTools.ParseDouble(data, ref i, len, out d))
                            {
                                throw new Exception("Invalid number string  detected when parsing SJSON string: \n" + data + "At line " + StringTools.LineInfoAtIndex(data, i)+"\n");
                            }

                            // A number that ends the input is taken as ending its line.
                            c = i < len ? data[i] : '\n';
                            // A space or comma after a number may start a list: "1, 2, 3" or "1 2
                            // 3" becomes a double[] of {1, 2, 3}, while "1 " followed by a newline
                            // stays a single double.
                            if (c == ' ' || c == ',')
                            {
                                List<double> numbers = null;
                                // numbers starts as null; ScanNumberList creates it, with d as the
                                // first element, only when it finds a second number.
                                if (ScanNumberList(ref data, ref i, d, ref numbers))
                                {
                                    node.Values.Add(key, numbers.ToArray());
                                }
                                else
                                {
                                    node.Values.Add(key, d);
                                }
                            }
                            else
                            {
                                node.Values.Add(key, d);
                                // Steps back so the loop's ++i lands on the character after the
                                // number.
                                --i;
                            }
                            break;
                        }
                }
                // Always skips one more character: the last one of the value, or the newline
                // that ends an unknown word's line.
                ++i;
            }
        }

        /// <summary>
        /// Skips to the next newline without storing anything; the caller's ++i steps past it.
        /// </summary>
        private static void ReadValueCollection(ref string data, ref int i, StringBuilder builder, SjsonNode node)
        {
            int len = data.Length;

            while (i < len)
            {
                if (StringTools.IsNewlineAtIndex(data,ref i))
                {
                    return;
                }

                ++i;
            }
        }

        /// <summary>
        /// Skips spaces and commas from i. On the first number it starts the list with startVal,
        /// parses the number, recurses for the rest and returns true. On any other character it
        /// steps i back one and returns false. Trace for "1, 2\n": i passes ',' and ' ', the list
        /// becomes {1, 2}, the recursive call meets '\n', steps back and returns false, and the
        /// outer call returns true. Each further number adds one level of recursion.
        /// </summary>
        private static bool ScanNumberList(ref string data, ref int i, double startVal, ref List<double> list)
        {
            int len = data.Length;

            while (i < len)
            {
                char c = data[i];

                switch (c)
                {
                    case ' ':
                    case ',':
                        break;
                    case '-':
                    case '.':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        {
                            if (list == null)
                            {
                                list = new List<double>(4);
                                list.Add(startVal);
                            }

                            double d;
                            if (StringTools.ParseDouble(data, ref i, len, out d))
                            {
                                list.Add(d);
                                ScanNumberList(ref data, ref i, startVal, ref list);
                                
                            }
                        }
                        // Returns true once any number after the first has been reached, even when
                        // the recursive call ended on a non-number.
                        return true;

                    default:
                        --i;
                        return false;
                }
                ++i;
            }
            // Reaching the end of the data after only separators returns false with i at the
            // length, so the caller stores a single double.
            return false;
        }
    }

    /// <summary>
    /// A dictionary of named values; a value that is itself an SjsonNode is a child, and Layout
    /// sets how ToString prints this node's entries.
    /// </summary>
    public class SjsonNode
    {
        public Dictionary<string, object> Values;
        public SjsonNodeLayout Layout = SjsonNodeLayout.Default;

        public int Count { get { return Values.Count; } }
        public bool HasValues { get { return Values.Count > 0; } }
        public bool IsEmpty { get { return Values.Count == 0; } }
        /// <summary>
        /// Counts only non-null boxed value types, which from the parser means bool and double;
        /// strings, number arrays, child nodes and nulls are left out.
        /// </summary>
        public int ValuesCount { get { int i = 0; foreach (var val in Values) { if (val.Value != null && val.Value.GetType().IsValueType) ++i; } return i; } }
        public int ChildNodeCount { get { int i = 0; foreach (var val in Values) { if (val.Value as SjsonNode != null) ++i; } return i; } }
        /// <summary>
        /// True when some child node has child nodes of its own, that is, when this node has a
        /// grandchild; the parser uses it to choose Layout.
        /// </summary>
        public bool HasSubChildNodes { get { SjsonNode node; foreach (var val in Values) { node = val.Value as SjsonNode;
                    if (node != null && node.ChildNodeCount > 0) return true; } return false; } }
        /// <summary>
        /// Getting a missing key throws KeyNotFoundException; setting adds the key or replaces its
        /// value.
        /// </summary>
        public object this[string attribute]
        {
            get { return Values[attribute]; }
            set { Values[attribute] = value; }
        }

        public SjsonNode()
        {
            Values = new Dictionary<string, object>(8);
        }

        public void Clear()
        {
            Values.Clear();
        }

        public void Add(string nodeName, SjsonNode node)
        {
            Values.Add(nodeName, node);
        }

        /// <summary>
        /// The key must not exist yet; the new empty child is returned so the caller can fill it.
        /// </summary>
        public SjsonNode CreateChild(string nodeName)
        {
            var node = new SjsonNode();
            Values.Add(nodeName, node);
            return node;
        }

        /// <summary>
        /// Throws both when the name is missing and when it names a value that is not a node.
        /// </summary>
        public SjsonNode GetNode(string name)
        {
            var node = TryFindNode(name);
            if (node == null) throw new Exception("Couldn't find node \"" + name + "\"");
            return node;
        }

        /// <summary>
        /// Returns null when the key is missing and also when its value is not a node; TryGet can
        /// tell these two cases apart.
        /// </summary>
        public SjsonNode TryFindNode(string name)
        {
            object obj;
            if (Values.TryGetValue(name, out obj))
                return obj as SjsonNode;
            return null;
        }

        public bool TryFindNode(string name, out SjsonNode node)
        {
            node = null;
            object obj;
            if (Values.TryGetValue(name, out obj))
                node = obj as SjsonNode;
            return node != null;
        }

        /// <summary>
        /// Add throws on an existing key, while Set and SetValue overwrite. A value added here
        /// keeps its own type, so an int stays an int, and ToString then writes nothing after its
        /// key.
        /// </summary>
        public void Add<T>(string key, T val)
        {
            Values.Add(key, val);
        }

        public void Add(string key, object val)
        {
            Values.Add(key, val);
        }

        public void Set(string key, object val)
        {
            Values[key] = val;
        }

        public void SetValue<T>(string key, T val)
        {
            Values[key] = val;
        }

        /// <summary>
        /// A null or empty key throws the same message as a missing key; the message includes the
        /// whole node as printed by ToString.
        /// </summary>
        public object Get(string key)
        {
            if (string.IsNullOrEmpty(key))
                throw new Exception("No value found with key \"" + key + "\" in Sjson Node: " + ToString());

            object value;
            if (Values.TryGetValue(key, out value))
                return value;

            throw new Exception("No value found with key \"" + key + "\" in Sjson Node: " + ToString());
        }

        public bool TryGet(string key, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(key)) return false;
            return Values.TryGetValue(key, out value);
        }

        /// <summary>
        /// The cast is an unboxing, so T must match the stored type exactly. A parsed number is a
        /// double, so TryGetValue&lt;int&gt;("n", 0) throws InvalidCastException instead of
        /// converting. A stored null with a value-type T also throws. A missing key returns
        /// defaultVal.
        /// </summary>
        public T TryGetValue<T>(string key, T defaultVal)
        {
            object value;
            if (Values.TryGetValue(key, out value))
            {
                return (T)value;
            }

            return defaultVal;
        }

        public override string ToString()
        {
            var builder = new StringBuilder(2048);
            ToString(0, builder);
            return builder.ToString();
        }

        public void ToString(int tabs, StringBuilder builder)
        {
            tabs = Mathr.Max(tabs, 0);
            // Default writes each entry as "key = value" on its own line, indented by tabs. Packed
            // writes "key=value" entries separated by spaces, with no indentation.
            bool printLayout = Layout == SjsonNodeLayout.Default;

            foreach (var key in Values)
            {
                if (printLayout)
                {
                    builder.Append('\t', tabs);
                    builder.Append(key.Key);
                    builder.Append(" = ");
                }
                else
                {
                    builder.Append(key.Key);
                    builder.Append('=');
                }

                var val = key.Value;
                var nodeval = val as SjsonNode;

                if (nodeval != null)
                {
                    if (printLayout)
                    {
                        bool layout = nodeval.Layout == SjsonNodeLayout.Default;

                        // The indentation is written again before '{', so a Default child at depth
                        // 1 reads "\tname = \t{".
                        builder.Append('\t', tabs);
                        builder.Append('{');
                        // A Default child opens its block with a newline. A Packed child keeps its
                        // entries on the '{' line, so a root holding a Packed child prints "a = {
                        // b=1 }".
                        if (layout)
                            builder.AppendLine();
                        else
                            builder.Append(' ');
                        nodeval.ToString(tabs + 1, builder);
                        builder.Append('\t', tabs);
                        builder.Append('}');
                    }
                    else
                    {
                        // A Packed parent always writes its children inline in braces, but each
                        // child still prints by its own Layout, so a Default child inside a Packed
                        // one brings back newlines and tabs.
                        builder.Append('{');
                        builder.Append(' ');
                        nodeval.ToString(tabs + 1, builder);
                        builder.Append(' ');
                        builder.Append('}');
                    }
                }
                else
                {
                    SerializeValue(val, builder);
                }

                // Every value, a child node's '}' too, is followed by the layout's separator.
                if (printLayout)
                    builder.AppendLine();
                else
                    builder.Append(' ');
            }
        }

        /// <summary>
        /// Writes the values the reader reads back: null, booleans, quoted strings, numbers in the
        /// invariant culture and number lists separated by commas.
        /// </summary>
        private static void SerializeValue(object v, StringBuilder builder)
        {
            if (v == null)
            {
                builder.Append("null");
                return;
            }
            // Strings are wrapped in quotes without escaping. Doubles print with a '.' separator
            // and up to 15 decimals, so 2.0 prints as "2". Types outside this list, such as an int
            // or float added through Add<T>, append nothing.
            if (v is bool)
                builder.Append((bool)v ? "true" : "false");
            else if (v is string)
                builder.Append('"').Append((string)v).Append('"');
            else if (v is double)
                builder.Append(((double)v).ToString("0.###############", System.Globalization.CultureInfo.InvariantCulture));
            else if (v is double[])
            {
                var list = (double[])v;
                for (int i = 0; i < list.Length; ++i)
                {
                    // Elements are joined by ", ", which the reader's ScanNumberList reads back as
                    // one double[]; an empty array writes nothing.
                    if (i > 0) builder.Append(", ");
                    SerializeValue(list[i], builder);
                }
            }
        }
    }
}
