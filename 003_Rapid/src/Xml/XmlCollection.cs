/*
 * Holds one XML document as a tree rooted at Root, together with the text encoding it was read in
 * or will be written in. It converts between that tree and files or strings using a hand-written
 * character scanner. Loading goes through LoadFile or TryLoadFile into CollectParsedData, which
 * skips declarations and comments before the first element and hands that element to
 * ReadNodesRecursive. The parsing methods all share and advance the single cursor _itter, so each
 * one leaves it on the character that stopped it and its caller continues from there. Saving
 * writes an XML declaration built from the current encoding, followed by the text of Root.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;

namespace Rapid.Xml
{
    public sealed class XmlCollection
    {
        public static readonly string XmlVersion = "1.0";

        /// <summary>
        /// Each instance copies this into _encoding when it is constructed, so changing it later
        /// affects only collections created afterwards and the fallback used in ReadXmlInfo.
        /// </summary>
        public static Encoding XmlDefaultEncoding = Encoding.Unicode;

        public const char ValueSeparator = ' ';
        /// <summary>
        /// ReadValues splits a resolved attribute value on this separator when a GlobalsResolver is
        /// set.
        /// </summary>
        public static char[] ValueSplit = new char[] { ValueSeparator };

        internal const char DeclerationFlag = '?';
        internal const char SpecialFlag = '!'; 
        internal const char CommentFlag = '-';

        internal const char CDataStartFlag = '[';
        internal const char CDataEndFlag = ']';

        internal const char TagStartFlag = '<';
        internal const char TagEndFlag = '>';
        internal const char TagBreakFlag = '/';
        internal const char AttributeAssignFlag = '=';
        internal const char AttributeContainFlag = '"';

        /// <summary>
        /// Raised after each element is completely parsed; a handler returning false stops parsing
        /// of the rest of the input.
        /// </summary>
        public event XmlParsedNode OnNodeParsed;
        public XmlNode Root { get; set; }
        public bool IgnoreLinebreaks { get; set; }
        public XmlGlobalsSheet GlobalsResolver { get; set; }

        private Encoding _encoding = XmlDefaultEncoding;
        public Encoding Encoding {
            get { return _encoding; }
            set { _encoding = value; }
        }

        public string EncodingString {
            // The declaration written by ToString uses this name, for example "utf-16" for the
            // default Encoding.Unicode.
            get { return _encoding.WebName; }
        }

        public bool IsEmpty {
            get { return Root.IsEmpty; }
        }

        public static XmlCollection Load(string path)
        {
            XmlCollection collection = new XmlCollection();
            collection.LoadFile(path);
            return collection;
        }

        /// <summary>
        /// Returns a collection even when the file can't be opened; Root then stays the empty node
        /// made by the constructor.
        /// </summary>
        public static XmlCollection TryLoad(string path)
        {
            XmlCollection collection = new XmlCollection();
            collection.TryLoadFile(path);
            return collection;
        }

        /// <summary>
        /// Because this is an iterator, nothing runs until enumeration starts, so the empty-path
        /// check throws on the first MoveNext rather than at the call; only top-level "*.xml" files
        /// are read, and any load failure ends enumeration with an exception.
        /// </summary>
        public static IEnumerable<XmlCollection> LoadFolder(string folder)
        {
            DirectoryInfo directory;
            FileInfo[] files;
            XmlCollection result;
            if (string.IsNullOrEmpty(folder)) throw new Exception("Error loading xml files, folder path is empty!");
            directory = new DirectoryInfo(folder);
            files = directory.GetFiles("*.xml", SearchOption.TopDirectoryOnly);
            foreach (FileInfo file in files)
            {
                result = new XmlCollection();
                result.LoadFile(file.FullName);
                yield return result;
            }
        }

        /// <summary>
        /// Yields nothing for an empty or missing folder and skips files that can't be opened, but
        /// a parse error inside an opened file still throws.
        /// </summary>
        public static IEnumerable<XmlCollection> TryLoadFolder(string folder)
        {
            DirectoryInfo directory;
            FileInfo[] files;
            XmlCollection result;
            if (string.IsNullOrEmpty(folder)) yield break;
            if (!Directory.Exists(folder)) yield break;
            directory = new DirectoryInfo(folder);
            files = directory.GetFiles("*.xml", SearchOption.TopDirectoryOnly);
            foreach (FileInfo file in files)
            {
                result = new XmlCollection();
                if (result.TryLoadFile(file.FullName))
                    yield return result;
            }
        }

        /// <summary>
        /// Checks overwrite against the path as given, and the instance method checks again after
        /// ".xml" may be appended; for "out" the first check looks at "out" and the second at
        /// "out.xml". The wrapping collection uses the default encoding.
        /// </summary>
        public static void SaveToFile(string path, XmlNode root, bool overwrite)
        {
            if (!overwrite && File.Exists(path)) return;
            XmlCollection      doc = new XmlCollection(root);
            doc.SaveToFile(path, overwrite);
        }

        /// <summary>
        /// Shared read position in the input string for all parsing methods; CollectParsedData
        /// resets it to zero for each parse.
        /// </summary>
        internal int _itter = 0;
        public string SourcePath = "";

        public XmlCollection()
        {
            IgnoreLinebreaks = true;
            Root = new XmlNode();
        }
        public XmlCollection(XmlNode root)
        {
            IgnoreLinebreaks = true;
            Root = root;
        }
        /// <summary>
        /// Parses immediately, and the resulting tree replaces the empty Root.
        /// </summary>
        public XmlCollection(string data)
        {
            IgnoreLinebreaks = true;
            Root = new XmlNode();
            CollectParsedData(data);
        }
        /// <summary>
        /// The resolver is set before parsing so that attribute values in data are resolved during
        /// this call.
        /// </summary>
        public XmlCollection(string data, XmlGlobalsSheet globals)
        {
            IgnoreLinebreaks = true;
            Root = new XmlNode();
            GlobalsResolver = globals;
            CollectParsedData(data);
        }
        public XmlCollection(XmlGlobalsSheet globals)
        {
            IgnoreLinebreaks = true;
            Root = new XmlNode();
            GlobalsResolver = globals;
        }
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(2048);
            ToString(builder);
            return builder.ToString();
        }

        /// <summary>
        /// Writes a declaration such as &lt;?xml version="1.0" encoding="utf-16" ?&gt; followed by
        /// a line break, then the tree starting at indent level 0.
        /// </summary>
        public void ToString(StringBuilder builder)
        {
            builder.Append("<");
            builder.Append(DeclerationFlag);
            builder.Append("xml version=\"");
            builder.Append(XmlVersion);
            builder.Append("\" encoding=\"");
            builder.Append(EncodingString);
            builder.Append("\" ");
            builder.Append(DeclerationFlag);
            builder.Append(">" + Environment.NewLine);
            Root.ToString(0, builder);
        }   

        public string Cascade()
        {
            return Root.Cascade();
        }

        /// <summary>
        /// Writes the full ToString output, declaration included, in the collection's encoding,
        /// replacing any existing content.
        /// </summary>
        public void SaveToFile(string file, bool overwrite)
        {
            if (string.IsNullOrEmpty(file)) throw new Exception("Null/empty file path.");
            // The comparison is case-insensitive, so "a.XML" is kept as it is while "data.txt"
            // becomes "data.txt.xml".
            if (Path.GetExtension(file).ToLower() != ".xml") file += ".xml";
            if (!overwrite && File.Exists(file)) return;
            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(file, false, _encoding);
            }
            catch
            {
                // If opening the writer fails, the file is created first and the open is retried
                // once; a second failure propagates.
                File.Create(file);
                writer = new StreamWriter(file, false, _encoding);
            }
            writer.Write(ToString());
            writer.Close();

            writer = null;
        }

        /// <summary>
        /// Unlike SaveToFile, this has no overwrite guard and writes the output of Root.Cascade
        /// instead of ToString, so no declaration is added here.
        /// </summary>
        public void SaveCascading(string file)
        {
            if (Path.GetExtension(file).ToLower() != ".xml") file += ".xml";
            StreamWriter writer = new StreamWriter(file, false, _encoding);
            writer.Write(Cascade());
            writer.Close();
        }


        /// <summary>
        /// Either returns true or throws: errors while opening are rethrown as plain exceptions
        /// carrying the message, and errors raised while parsing pass through unchanged.
        /// </summary>
        public bool LoadFile(string file)
        {
            StreamReader reader = null;
            try
            {
                // With byte-order-mark detection on, the reader's encoding is recorded here; an
                // encoding attribute in the XML declaration then overrides it during LoadData.
                reader = new StreamReader(file, true);
                _encoding = reader.CurrentEncoding;
            }
            catch (DirectoryNotFoundException ex)
            {
                // A DirectoryNotFoundException with an empty message gets a generic "file not
                // found" text instead.
                if (ex.Message.Length > 0) throw new Exception(ex.Message);
                throw new Exception("Error loading xml file \"" + file + "\", file not found!");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + " : " + file);
            }
            SourcePath = file;
            LoadData(reader.ReadToEnd());
            reader.Close();
            reader = null;
            return true;
        }

        /// <summary>
        /// Works like LoadFile, except that any failure to open returns false without touching Root
        /// or SourcePath; exceptions from parsing, such as an unknown declared encoding, are not
        /// caught.
        /// </summary>
        public bool TryLoadFile(string file)
        {
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(file, true);
                _encoding = reader.CurrentEncoding;
            }
            catch
            {
                return false;
            }
            SourcePath = file;
            LoadData(reader.ReadToEnd());
            reader.Close();
            reader = null;
            return true;
        }

        public void LoadData(string datastring)
        {
            CollectParsedData(datastring);
        }

        /// <summary>
        /// Scans to the first element and parses only that one; text before it is skipped, and
        /// anything after its closing tag is ignored.
        /// </summary>
        private void CollectParsedData(string xml_data)
        {
            // Root is replaced first, so input that is too short or contains no element leaves an
            // empty node named "Undefined"; for example "<a></a>" has 7 characters and yields that
            // node.
            this.Root = new XmlNode("Undefined");
            if (xml_data.Length < 8) return;

            // Stopping two characters early keeps the _itter + 1 and _itter + 2 look-ahead reads
            // inside the string.
            int xml_length = xml_data.Length - 2;
            this._itter = 0;

            while (_itter < xml_length)
            {
                if (xml_data[_itter] != XmlCollection.TagStartFlag) { _itter++; continue; }

                char next_char = xml_data[_itter + 1];
                if (next_char == XmlCollection.DeclerationFlag)
                {
                    ReadXmlInfo(ref xml_data);
                    
                }
                else if (next_char == XmlCollection.SpecialFlag)
                {
                    // A top-level "<![" is left alone here; the loop just steps one character on
                    // and keeps scanning.
                    if (xml_data[_itter + 2] == XmlCollection.CDataStartFlag)
                    {

                    }
                    else
                    {
                        ReadComment(ref xml_data);
                    }
                }
                else
                {
                    // The first '<' that starts neither a declaration nor "<!" is taken as the
                    // root element, and parsing ends once it returns.
                    Root = ReadNodesRecursive(ref xml_data);
                    return;
                }
                _itter++;
            }
        }

        /// <summary>
        /// Parses the declaration's attributes only to pick up its encoding; the temporary node is
        /// then dropped.
        /// </summary>
        private void ReadXmlInfo(ref string xml_data)
        {
            XmlNode xml = new XmlNode("?xml");
            // Moves from the '<' past "<?xml" so that ReadAttributes starts on the space after it
            // and stops on the '?' of "?>".
            _itter += 5;

            xml = ReadAttributes(ref xml_data, xml);

            if (xml.HasAttribute("encoding")) 
            {
                // The encoding is reset to the default first, so a declared encoding replaces
                // whatever the reader reported; encoding="utf-8" gives UTF-8 from
                // Encoding.GetEncoding, while an unknown name throws.
                _encoding = XmlDefaultEncoding;
                string encoding = xml.GetAttribute("encoding").Value;
                try
                {
                    _encoding = Encoding.GetEncoding(encoding);
                }
                catch
                {
                    throw new Exception("\"" + encoding + "\" is not a valid encoding");
                }
            }
        }

        private void ReadComment(ref string xml_data)
        {
            // Advances to the '>' that closes "-->", then the outer loop moves on by one character.
            while (xml_data[_itter] != XmlCollection.TagEndFlag || xml_data[_itter - 1] != XmlCollection.CommentFlag || xml_data[_itter - 2] != XmlCollection.CommentFlag)
            {
                _itter++;
            }
        }

        /// <summary>
        /// Starts on the tag's '&lt;', skips it, and collects characters up to whitespace, '/' or
        /// '&gt;', leaving the cursor on that stop character; "&lt;item id=" yields "item" with the
        /// cursor on the space.
        /// </summary>
        private string ReadNodeType(ref string xml_data)
        {
            string type_name = "";
            for (; _itter < xml_data.Length; _itter++) {
                char c = xml_data[_itter];
                if (StringTools.IsWhiteSpaceOrNewLine(c) || c == TagBreakFlag || c == TagEndFlag) return type_name;
                if (c != TagStartFlag) type_name += c;
            }
            return type_name;
        }

        /// <summary>
        /// Builds one element and its children, with the cursor starting on its '&lt;' and ending
        /// on the '&gt;' of its closing tag, which the caller's loop then steps past. Text directly
        /// inside the element, including whitespace and line breaks, is collected into ValueString,
        /// and text split by child elements is joined, so "&lt;a&gt;x&lt;b/&gt;y&lt;/a&gt;" gives a
        /// the value "xy".
        /// </summary>
        private XmlNode ReadNodesRecursive(ref string xml_data)
        {
            StringBuilder _nodeValueBuilder = new StringBuilder(128);
            XmlNode node = new XmlNode();
            node.Name = ReadNodeType(ref xml_data);
            // Attributes are read only when the name ended on whitespace; ReadAttributes returns
            // on the '/' or '>' that ends the opening tag.
            if (xml_data[_itter] != TagBreakFlag && xml_data[_itter] != TagEndFlag)
                node = ReadAttributes(ref xml_data, node);

            for (; _itter < xml_data.Length; _itter++)
            {
                // Handles "/>", which for a self-closing tag leaves the value empty; the cursor is
                // moved onto the '>' before returning.
                if (xml_data[_itter] == XmlCollection.TagBreakFlag && _itter + 1 < xml_data.Length && xml_data[_itter + 1] == XmlCollection.TagEndFlag)
                {
                    for (; _itter < xml_data.Length; _itter++)
                    {
                        if (xml_data[_itter] == XmlCollection.TagEndFlag)
                        {
                            break;
                        }
                    }
                    node.ValueString = _nodeValueBuilder.ToString();
                    _nodeValueBuilder.Length = 0;

                    // A handler returning false moves the cursor to the end, so each enclosing
                    // loop stops after its next increment; each ancestor still reports itself
                    // through the fall-through path before returning.
                    if (OnNodeParsed != null)
                    {
                        if (!OnNodeParsed(node))
                        {
                            _itter = xml_data.Length;
                        }
                    }
                    return node;
                }

                if (xml_data[_itter] == XmlCollection.TagStartFlag)
                {
                    // Any "</" ends this element; the cursor moves to that tag's '>' before the
                    // callback runs.
                    if (xml_data[_itter + 1] == XmlCollection.TagBreakFlag)
                    {
                        node.ValueString = _nodeValueBuilder.ToString();
                        _nodeValueBuilder.Length = 0;

                        for (; _itter < xml_data.Length; _itter++)
                        {
                            if (xml_data[_itter] == XmlCollection.TagEndFlag)
                            {
                                break;
                            }
                        }
                        if (OnNodeParsed != null)
                        {
                            if (!OnNodeParsed(node))
                            {
                                _itter = xml_data.Length;
                            }
                        }
                        return node;
                    }
                    else if (xml_data[_itter + 1] == XmlCollection.SpecialFlag)
                    {
                        char special = xml_data[_itter + 2];
                        if (special == XmlCollection.CommentFlag)
                        {
                            // From the '<' of "<!--", adding 4 lands just after the opening
                            // marker; the scan stops on "-->", and adding 2 leaves the cursor on
                            // its '>', which the outer loop steps past.
                            _itter += 4;
                            for (; _itter < xml_data.Length - 3; _itter++)
                            {
                                if (
                                    xml_data[_itter] == XmlCollection.CommentFlag && 
                                    xml_data[_itter + 1] == XmlCollection.CommentFlag && 
                                    xml_data[_itter + 2] == XmlCollection.TagEndFlag
                                    )
                                {
                                    _itter += 2;
                                    break;
                                }
                            }
                        }
                        else if (special == XmlCollection.CDataStartFlag)
                        {
                            // CDATA is skipped the same way up to "]]>", so its text never reaches
                            // ValueString; adding 4 lands inside "<![CDATA[" and the scan simply
                            // runs on to the end marker.
                            _itter += 4;
                            for (; _itter < xml_data.Length - 3; _itter++)
                            {
                                if (
                                    xml_data[_itter] == XmlCollection.CDataEndFlag && 
                                    xml_data[_itter + 1] == XmlCollection.CDataEndFlag && 
                                    xml_data[_itter + 2] == XmlCollection.TagEndFlag
                                    )
                                {
                                    _itter += 2;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The child is parsed with the cursor still on its '<' and returns with
                        // the cursor on the '>' of its closing tag.
                        node.Children.Add(ReadNodesRecursive(ref xml_data));
                    }
                }
                else
                {
                    // '>' characters are dropped here, which also discards the one that closes the
                    // opening tag.
                    if (xml_data[_itter] != XmlCollection.TagEndFlag) _nodeValueBuilder.Append(xml_data[_itter]);
                }
            }
            // Reached only when the input ends before this element's closing tag; the partial node
            // is still reported and returned.
            if (OnNodeParsed != null)
            {
                if (!OnNodeParsed(node))
                {
                    _itter = xml_data.Length;
                }
            }
            return node; // Invalid
        }

        /// <summary>
        /// Skips whitespace and hands each other character to ReadAttribute; it stops without
        /// consuming on '/', '&gt;' or '?', the characters that end an element tag or a
        /// declaration.
        /// </summary>
        private XmlNode ReadAttributes(ref string xml_data, XmlNode node)
        {
            for (; _itter < xml_data.Length; _itter++)
            {
                char current = xml_data[_itter];
                if (current == '/' || current == '>' || current == '?') { return node; }

                if (!StringTools.IsWhiteSpaceOrNewLine(current))
                {
                    node = ReadAttribute(ref xml_data, node);
                }
            }
            return node;
        }
 
        /// <summary>
        /// Collects the name up to '=' without trimming, so a ="x" gives the name "a ".
        /// </summary>
        private XmlNode ReadAttribute(ref string xml_data, XmlNode node)
        {
            XmlAttribute attrib = new XmlAttribute();
            for (; _itter < xml_data.Length; _itter++)
            {
                char current = xml_data[_itter];
                if (current == '=')
                {
                    // Skips '=' and the opening quote, which assumes the quote follows '='
                    // directly; the parsed attribute is then stored under its name through the
                    // node's indexer.
                    _itter += 2;
                    node[attrib.Name] = ReadValues(ref xml_data, attrib);
                    return node;
                }
                attrib.Name += current;
            }
            return node;
        }

        /// <summary>
        /// Reads up to the closing quote and leaves the cursor on it; each space ends one value, so
        /// class="a b" gives the values "a" and "b", two adjacent spaces give an empty value
        /// between them, and x="" gives a single empty value.
        /// </summary>
        private XmlAttribute ReadValues(ref string xmlData, XmlAttribute attrib)
        {
            StringBuilder _xmlAttributeValueBuilder = new StringBuilder(32);
            for (; _itter < xmlData.Length; _itter++)
            {
                char current = xmlData[_itter];
                switch (current)
                {
                    case '"':
                    case ' ':
                        string value = _xmlAttributeValueBuilder.ToString();
                        if (GlobalsResolver != null)
                        {
                            _xmlAttributeValueBuilder.Length = 0;
                            value = GlobalsResolver.ResolveString(value);
                            // With a resolver, each space-separated piece is resolved and then
                            // split again, so a piece that resolves to text containing spaces adds
                            // several values.
                            attrib.Values.AddRange(value.Split(XmlCollection.ValueSplit));
                        }
                        else
                        {
                            attrib.Values.Add(value);
                        }
                        _xmlAttributeValueBuilder.Length = 0;
                        if (current == '"') return attrib;
                        break;
                    default:
                        _xmlAttributeValueBuilder.Append(current);
                        break;
                }
                
            }
            return attrib;
        }
    }
}
