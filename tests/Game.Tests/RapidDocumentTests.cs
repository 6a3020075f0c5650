/*
 * Tests for the XML document and globals classes, the SJSON reader and writer, and the StringTools
 * helpers. XML tests build or parse documents, save them into a temp folder of their own, reload
 * them and compare attribute values, typed points and rects included. Globals tests check $name$
 * substitution, included files and the errors raised. SJSON tests load text, read values, nodes
 * and layouts, and check that ToString output loads back equal. The StringTools tests cover
 * delimiter extraction, camel-case splitting, number parsing, word wrap and matching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rapid;
using Rapid.Json;
using Rapid.Xml;
using Xunit;

namespace Game.Tests
{
    // XML documents, SJSON documents and StringTools tokenising (003_Rapid).
    public class RapidDocumentTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own folder, created
        /// in the constructor and deleted with its contents in Dispose.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "RapidDocumentTests_" + Guid.NewGuid().ToString("N"));

        public RapidDocumentTests() { Directory.CreateDirectory(_folder); }

        public void Dispose() { Directory.Delete(_folder, true); }

        [Fact]
        public void Xml_SaveThenLoadKeepsAttributesAndChildren()
        {
            var root = new XmlNode("Level");
            root.CreateAttribute("name", "Forest");
            // Two ints make a two-value attribute, read back below as a Point2.
            root.CreateAttribute("size", 3, 4);
            var tile = root.CreateChild("Tile");
            tile.CreateAttribute("area", new PointRect2(1, 2, 3, 4));
            tile.CreateAttribute("cell", new Point3(5, 6, 7));
            root.CreateChild("Note").ValueString = "hello";

            var path = Path.Combine(_folder, "level");
            // SaveToFile adds .xml to the path, and true overwrites an existing file.
            new XmlCollection(root).SaveToFile(path, true);
            Assert.True(File.Exists(path + ".xml"));
            // Without overwrite the file saved before, extension added, is kept.
            new XmlCollection(new XmlNode("Other")).SaveToFile(path, false);

            var loaded = XmlCollection.Load(path + ".xml");
            Assert.Equal("Level", loaded.Root.Name);
            Assert.Equal("Forest", loaded.Root.GetAttribute("name").Value);
            Assert.Equal(new Point2(3, 4), loaded.Root["size"].ValuePoint2);
            // Count is the number of child nodes: Tile and Note.
            Assert.Equal(2, loaded.Root.Count);

            var loadedTile = loaded.Root.FindChild("Tile");
            Assert.Equal(new PointRect2(1, 2, 3, 4), loadedTile["area"].ValuePointRect2);
            Assert.Equal(new Point3(5, 6, 7), loadedTile["cell"].ValuePoint3);
            Assert.Equal("hello", loaded.Root.TryFindChild("Note").ValueString);
            // A missing attribute gives the default passed in.
            Assert.Equal(7, loadedTile.TryGetAttributeInt("missing", 7));
        }

        [Fact]
        public void Xml_NumbersReadAndWriteWhateverTheDevicesCulture()
        {
            var saved = System.Globalization.CultureInfo.CurrentCulture;
            // sv-SE writes a comma as the decimal separator, so reading or writing with the
            // current culture would break 1.5 and 0.25.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("sv-SE");
            try
            {
                // The shipped bead level writes its Uvs with a decimal point.
                Assert.Equal(1.5f, new XmlCollection("<Bead Uv=\"0.5 1.5\"/>").Root["Uv"].TryGetFloat(1));
                var node = new XmlNode("Bead");
                node.CreateAttribute("Uv", 0.25f);
                var path = Path.Combine(_folder, "bead");
                new XmlCollection(node).SaveToFile(path, true);
                // 0.25 is exact in both float and double, so it compares equal after saving with a
                // point and reading back.
                Assert.Equal(0.25, XmlCollection.Load(path + ".xml").Root["Uv"].TryGetDouble());
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void Xml_ParsesCommentsSelfClosingAndNesting()
        {
            var doc = new XmlCollection("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\n" +
                "<Root a=\"1 2\">\n<!-- note -->\n<Child b=\"x\"/>\n<Child b=\"y\"><Leaf>text</Leaf></Child>\n</Root>");

            Assert.Equal("Root", doc.Root.Name);
            // An attribute value with a space splits into a list of string values.
            Assert.Equal(new List<object> { "1", "2" }, doc.Root["a"].Values);
            Assert.Equal(2, doc.Root.Count);
            Assert.Equal("x", doc.Root[0]["b"].Value);
            Assert.Equal("text", doc.Root[1][0].ValueString);
            // The comment is skipped, and the recursive count is the two Child nodes plus Leaf.
            Assert.Equal(3, doc.Root.CountChildrenRecursive());

            // A comment may also come before the root element with no declaration.
            var scene = new XmlCollection("<!-- note --><Scene a=\"1\"/>").Root;
            Assert.Equal("Scene", scene.Name);
            Assert.Equal("1", scene["a"].Value);
        }

        [Fact]
        public void Xml_ErrorPaths()
        {
            var node = new XmlNode("Node");
            // Getting a missing attribute, setting one with an empty name and creating one from a
            // plain object all throw, as does loading from a folder that does not exist.
            Assert.Throws<Exception>(() => node.GetAttribute("missing"));
            Assert.Throws<Exception>(() => node.SetAttribute(new XmlAttribute("")));
            Assert.Throws<Exception>(() => node.CreateAttribute("obj", new object()));
            Assert.Throws<Exception>(() => XmlCollection.Load(Path.Combine(_folder, "none", "missing.xml")));
            Assert.True(new XmlCollection("<a/>").Root.IsEmpty);
        }

        [Fact]
        public void XmlGlobals_SubstitutesVariables()
        {
            var declarations = new XmlCollection(
                "<Globals><root value=\"data\"/><levels value=\"$root$/levels\"/><first value=\"$levels$/one.xml\"/></Globals>").Root;
            var globals = new XmlGlobalsSheet(declarations);

            // References may point to variables declared later or earlier, and are resolved fully.
            Assert.Equal("data/levels/one.xml", globals.GetGlobal("first"));
            // A known variable is replaced in place within the text.
            Assert.Equal("a data b", globals.ResolveString("a $root$ b"));
            // An unknown name comes back without its dollar signs, and a lone $ with no closing
            // one is kept as it is.
            Assert.Equal("unknown", globals.ResolveString("$unknown$"));
            Assert.Equal("cost $5", globals.ResolveString("cost $5"));
            // A declared value with an unclosed $ is stored as written.
            Assert.Equal("$root", new XmlGlobalsSheet(new XmlCollection("<G><a value=\"$root\"/></G>").Root).GetGlobal("a"));

            // Passing the sheet to the parser substitutes globals in attribute values before they
            // are split, so "$root$ 2" reads as data and 2.
            var doc = new XmlCollection("<Level file=\"$first$\" size=\"$root$ 2\"/>", globals);
            Assert.Equal("data/levels/one.xml", doc.Root["file"].Value);
            Assert.Equal(new List<object> { "data", "2" }, doc.Root["size"].Values);
        }

        [Fact]
        public void XmlGlobals_IncludesAnotherFile()
        {
            var path = Path.Combine(_folder, "shared.xml");
            new XmlCollection(new XmlCollection("<Shared><music value=\"loud\"/></Shared>").Root).SaveToFile(path, true);

            var globals = new XmlGlobalsSheet();
            globals.Add("dir", _folder);
            var node = new XmlCollection("<Globals file=\"$dir$/shared.xml\"><name value=\"x\"/></Globals>").Root;
            // LoadExternal reads the file named by the node's file attribute, with $dir$ resolved
            // from the global added above; Load then adds the node's own children.
            globals.LoadExternal(node);
            globals.Load(node);

            Assert.Equal("loud", globals.GetGlobal("music"));
            Assert.Equal("x", globals.GetGlobal("name"));
        }

        [Fact]
        public void XmlGlobals_ErrorPaths()
        {
            var globals = new XmlGlobalsSheet();
            globals.Add("a", "1");
            Assert.Throws<ArgumentException>(() => globals.Add("a", "2"));
            // A declaration naming a variable that is never declared throws while loading, unlike
            // ResolveString, which returns an unknown name as it is.
            Assert.Throws<Exception>(() => new XmlGlobalsSheet(new XmlCollection("<G><a value=\"$b$\"/></G>").Root));
            // Declarations without a value attribute throw.
            Assert.Throws<Exception>(() => new XmlGlobalsSheet(new XmlCollection("<G><a/></G>").Root));
            Assert.Throws<Exception>(() => new XmlGlobalsSheet(new XmlCollection("<G><a v=\"1\"/><a v=\"2\"/></G>").Root));
            // An unresolvable or empty file path throws a plain Exception.
            Assert.Throws<Exception>(() => globals.LoadExternal(new XmlCollection("<G file=\"$none$\"/>").Root));
            Assert.Throws<Exception>(() => globals.LoadExternal(new XmlCollection("<G file=\"\"/>").Root));
            // Without a file attribute the url one is used, which the loader does not support.
            Assert.Throws<NotSupportedException>(() => globals.LoadExternal(new XmlCollection("<G url=\"http://host/g.xml\"/>").Root));
        }

        [Fact]
        public void Sjson_LoadsValuesAndNodes()
        {
            var doc = new SjsonCollection();
            // Keys take values with =, one per line or, inside braces, one after another on a
            // line. Numbers read as double, and a space-separated run of numbers reads as a double
            // array.
            doc.LoadData(
                "title = \"Forest\"\n" +
                "enabled = true\n" +
                "speed = 2.5\n" +
                "empty = null\n" +
                "size = 3 4 5\n" +
                "player = {\n\tlives = 3\n\tname = \"Ann\"\n\tlocked = FALSE\n}\n" +
                "pet = {age = 4 name = \"Rex\"}\n" +
                "box = {tall = true w = 2}\n" +
                "pen = {dog = {in = true}}\n" +
                "last = -1\n");

            var root = doc.Root;
            Assert.Equal("Forest", root.Get("title"));
            Assert.Equal(true, root.Get("enabled"));
            Assert.Equal(2.5, root.TryGetValue("speed", 0.0));
            Assert.Null(root.Get("empty"));
            Assert.Equal(new double[] { 3, 4, 5 }, root.Get("size"));
            var player = root.GetNode("player");
            Assert.Equal(3.0, player.Get("lives"));
            Assert.Equal("Ann", player.Get("name"));
            // FALSE is read as a bool despite its case.
            Assert.Equal(false, player.Get("locked"));
            Assert.Equal(-1.0, root.Get("last"));
            // Values keeps the order the keys were written in.
            Assert.Equal(new object[] { 4.0, "Rex" }, root.GetNode("pet").Values.Values);
            Assert.Equal(new object[] { true, 2.0 }, root.GetNode("box").Values.Values);
            Assert.Equal(true, root.GetNode("pen").GetNode("dog").Get("in"));
            // Count covers all ten top-level keys, nodes included; ChildNodeCount counts only the
            // four braced nodes.
            Assert.Equal(10, root.Count);
            Assert.Equal(4, root.ChildNodeCount);
        }

        [Fact]
        public void Sjson_ToStringLoadsBackEqual()
        {
            // Comma lists are read, and a number may end the input without a newline.
            var doc = new SjsonCollection();
            doc.LoadData("name = \"Ann\"\nspeed = -2.5\non = true\nnone = null\npos = 1, 2, 3\nlives = 22");
            var text = doc.ToString();
            // Line breaks are normalised because the test allows ToString to end lines with \r\n.
            Assert.Equal("name = \"Ann\"\nspeed = -2.5\non = true\nnone = null\npos = 1, 2, 3\nlives = 22\n", text.Replace("\r\n", "\n"));

            var back = new SjsonCollection();
            back.LoadData(text);
            Assert.Equal(doc.Root.Values, back.Root.Values);
            Assert.Equal(new double[] { 1, 2, 3 }, back.Root.Get("pos"));
            Assert.Equal(22.0, back.Root.Get("lives"));
        }

        [Fact]
        public void Sjson_ChildNodesLoadBackAfterToString()
        {
            // A one-line child keeps its values and its end; a node with a grandchild node is laid out.
            var doc = new SjsonCollection();
            doc.LoadData("name = \"Dino\"\nboss = {\n\thp = 50\n\tangry = true\n\tweak = \"tail\"\n}\nafter = 7\non = false\n");
            var back = new SjsonCollection();
            back.LoadData(doc.ToString());
            var boss = back.Root.GetNode("boss");
            Assert.Equal(new object[] { 50.0, true, "tail" }, boss.Values.Values);
            // The node keeps its place among the root's values, between name and after.
            Assert.Equal(new object[] { "Dino", boss, 7.0, false }, back.Root.Values.Values);

            doc.LoadData("a = {\n\tx = {\n\t\tv = 1\n\t}\n\tz = 2\n}\nq = 3\ng = {\n\tm = {\n\t\tn = {\n\t\t\tk = null\n\t\t}\n\t}\n}\n");
            // Read straight from text, g comes out Default and its child m Packed.
            Assert.Equal(SjsonNodeLayout.Default, doc.Root.GetNode("g").Layout);
            Assert.Equal(SjsonNodeLayout.Packed, doc.Root.GetNode("g").GetNode("m").Layout);
            back.LoadData(doc.ToString());
            var a = back.Root.GetNode("a");
            Assert.Equal(1.0, a.GetNode("x").Get("v"));
            Assert.Equal(new object[] { a.GetNode("x"), 2.0 }, a.Values.Values);
            Assert.Equal(3.0, back.Root.Get("q"));
            Assert.Null(back.Root.GetNode("g").GetNode("m").GetNode("n").Get("k"));
            // Count 3 shows a, q and g read back as the only top-level keys, with nothing from the
            // nested nodes added to the root.
            Assert.Equal(3, back.Root.Count);
        }

        /// <summary>
        /// Cases in order: a - not followed by a number, a square-bracket list, a key starting with
        /// a digit, an unclosed string, a key with a space in it, and a repeated key, the last
        /// rejected with ArgumentException.
        /// </summary>
        [Theory]
        [InlineData("a = -x\n", typeof(Exception))]
        [InlineData("list = [1, 2]\n", typeof(NotSupportedException))]
        [InlineData("1abc = 2\n", typeof(Exception))]
        [InlineData("name = \"open\n", typeof(Exception))]
        [InlineData("a b = 2\n", typeof(Exception))]
        [InlineData("a = 1\na = 2\n", typeof(ArgumentException))]
        public void Sjson_RejectsBadInput(string data, Type exception)
        {
            // Record.Exception captures the exception, and IsType needs its exact type, so a
            // derived exception would not pass.
            var ex = Record.Exception(() => new SjsonCollection().LoadData(data));
            Assert.NotNull(ex);
            Assert.IsType(exception, ex);
        }

        [Fact]
        public void Sjson_MissingValuesThrowOrDefault()
        {
            var doc = new SjsonCollection();
            doc.LoadData("a = 1\n");
            // Get throws for a missing key, and GetNode throws on a key that holds a value rather
            // than a node.
            Assert.Throws<Exception>(() => doc.Root.Get("b"));
            Assert.Throws<Exception>(() => doc.Root.GetNode("a"));
            Assert.Equal(9.0, doc.Root.TryGetValue("b", 9.0));
            // The default 0 is an int while a is stored as a double, so the cast fails.
            Assert.Throws<InvalidCastException>(() => doc.Root.TryGetValue("a", 0));
        }

        [Fact]
        public void StringTools_Tokenising()
        {
            string name;
            // Returns the index of the closing '$', 8 in "key=$var$;", and gives the name between
            // the two.
            Assert.Equal(8, "key=$var$;".ExtractBetween(out name, '$', 0));
            Assert.Equal("var", name);
            // Without a closing '$' the result is -1 and the name is empty.
            Assert.Equal(-1, "open $end".ExtractBetween(out name, '$', 0));
            Assert.Equal("", name);

            var words = new List<string>();
            "XMLFileName".FormatCamelCase(words);
            // A run of capitals stays one word until the capital that starts the next word.
            Assert.Equal(new[] { "XML", "File", "Name" }, words);

            var text = "width = 12.5, 7";
            // Index 8 is the 1 of 12.5 in "width = 12.5, 7".
            int i = 8;
            double d;
            Assert.True(text.ParseDouble(ref i, text.Length, out d));
            Assert.Equal(12.5, d);
            // ParseDouble leaves i on the first character after the number, the comma at 12; two
            // more steps reach the 7.
            Assert.Equal(',', text[i]);
            i += 2;
            int n;
            Assert.True(text.ParseInt(ref i, out n));
            Assert.Equal(7, n);

            var builder = new System.Text.StringBuilder();
            i = 0;
            // Reads from index 0 up to the '='; with true the space before it is left out of the
            // result.
            Assert.True(builder.ReadUntil(ref i, text.Length, text, '=', true));
            Assert.Equal("width", builder.ToString());
            Assert.True(" \t\r\n".IsCompleteWhiteSpace());
        }

        [Fact]
        public void StringTools_WordWrapLosesNoCharacter()
        {
            // The first word is cut with a '-'; later lines break at spaces only.
            string wrapped = StringTools.WordWrap("abcdefghijkl mn op qr st", 10);
            // Three lines come back, and removing hyphens, spaces and line breaks gives back every
            // letter in order.
            Assert.Equal(3, wrapped.Split('\n').Length);
            Assert.Equal("abcdefghijklmnopqrst", wrapped.Replace("-", "").Replace(" ", "").Replace("\n", "").Replace("\r", ""));
        }

        /// <summary>
        /// Rounding follows the first digit after the point, half away from zero: 12.7 gives 13,
        /// -12.5 gives -13 and -3.2 gives -3, and a leading zero is ignored.
        /// </summary>
        [Theory]
        [InlineData("12.7", 13)]
        [InlineData("-12.5", -13)]
        [InlineData("-3.2", -3)]
        [InlineData("042", 42)]
        public void StringTools_ParseIntRoundsOnFirstFraction(string text, int expected)
        {
            int i = 0, value;
            Assert.True(text.ParseInt(ref i, out value));
            Assert.Equal(expected, value);
        }

        /// <summary>
        /// The AnyCase variants ignore case while StartsWith does not; an empty search matches
        /// nothing with Contains.
        /// </summary>
        [Theory]
        [InlineData("Player One", "player", StringSearchOptions.StartsWithAnyCase, true)]
        [InlineData("Player One", "player", StringSearchOptions.StartsWith, false)]
        [InlineData("Player One", "ONE", StringSearchOptions.EndsWithAnyCase, true)]
        [InlineData("Player One", "yer O", StringSearchOptions.Contains, true)]
        [InlineData("Player One", "", StringSearchOptions.Contains, false)]
        public void StringTools_FindMatch(string str, string search, StringSearchOptions options, bool expected)
        {
            Assert.Equal(expected, str.FindMatch(search, options));
        }

        [Fact]
        public void StringTools_ParseFailsWithoutNumber()
        {
            int i = 0, value;
            // Parsing fails when the text starts with a letter, and when a point is followed by no
            // digit.
            Assert.False("x1".ParseInt(ref i, out value));
            i = 0;
            Assert.False("5.x".ParseInt(ref i, out value));
        }
    }
}
