/*
 * Holds named string globals read from an XML node and substitutes them into text wherever a name
 * sits between two declarator characters. Load clears the table and makes each child of the node a
 * variable whose value is its first attribute, with marked references resolved recursively against
 * sibling nodes. ResolveString replaces marked names from the loaded table, and LoadExternal uses
 * it to expand a file path before merging that file's root into a node.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Rapid.Xml
{
    public class XmlGlobalsSheet : IEnumerable<KeyValuePair<string,string>>
    {
        /// <summary>
        /// Shared by every instance; changing it changes the marker that both ResolveString and the
        /// load-time resolution look for.
        /// </summary>
        public static char XmlGlobalDeclarator = '$';
        public static string XmlAttributeFile = "file";
        public static string XmlAttributeUrl= "url";

        protected Dictionary<string, string> _resolvedVars;
        /// <summary>
        /// Returns the live dictionary, so writes through it skip the duplicate check in Add.
        /// </summary>
        public Dictionary<string, string> Variables { get { return _resolvedVars; } }
        public XmlGlobalsSheet()
        {
            _resolvedVars = new Dictionary<string, string>(64);
        }

        public XmlGlobalsSheet(XmlNode node)
        {
            _resolvedVars = new Dictionary<string, string>(64);
            Load(node);
        }

        #region IEnumerable

        IEnumerator<KeyValuePair<string, string>> IEnumerable<KeyValuePair<string, string>>.GetEnumerator()
        {
            return _resolvedVars.GetEnumerator();
        }

        /// <summary>
        /// foreach over a variable typed as XmlGlobalsSheet binds to this public method, so items
        /// arrive as object; go through IEnumerable&lt;KeyValuePair&lt;string,string&gt;&gt; for
        /// typed pairs.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _resolvedVars.GetEnumerator();
        }

        #endregion

        public void Add(string variable, string value)
        {
            if (_resolvedVars.ContainsKey(variable))
                throw new System.ArgumentException("Can't add duplicate variables \"" + variable + "\"!");

            _resolvedVars.Add(variable, value);
        }

        public void Remove(string variable)
        {
            _resolvedVars.Remove(variable);
        }

        public string GetGlobal(string variableName)
        {
            // A missing name and a name stored with an empty value both give an empty string,
            // which ResolveString treats alike.
            return _resolvedVars.ContainsKey(variableName) ? _resolvedVars[variableName] : "";
        }

        public string ResolveString(string str)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] != XmlGlobalDeclarator)
                {
                    sb.Append(str[i]);
                    continue;
                }

                string varName;
                int end = StringTools.ExtractBetween(str, out varName, XmlGlobalDeclarator, i);
                // Without a closing marker the rest is copied as it is.
                if (end < 0) { sb.Append(str, i, str.Length - i); break; }

                // A known name with a non-empty value is replaced by that value; otherwise the
                // bare name is written without its markers, so unknown globals never raise an
                // error here, unlike during Load.
                if (i < end)
                {
                    string value = GetGlobal(varName);
                    if (!string.IsNullOrEmpty(value))
                        sb.Append(value);
                    else
                        sb.Append(varName);
                }
                else
                {
                    sb.Append(XmlGlobalDeclarator + varName + XmlGlobalDeclarator);
                }

                i = end;
            }

            return sb.ToString();
        }

        public void Load(XmlNode node)
        {
            ResolveVars(node);
        }

        public void LoadExternal(XmlNode node)
        {
            XmlAttribute file;
            // A non-empty file attribute wins over url, and its path is first expanded with the
            // globals already loaded.
            if (node.TryGetAttribute(XmlAttributeFile, out file) && !file.IsEmpty)
            {
                NodeFromFile(node, ResolveString(file.Value));
            }
            else
            {
                XmlAttribute url = node.GetAttribute(XmlAttributeUrl);
                if (!url.IsEmpty)
                {
                    // NodeFromUrl throws on every call, so a non-empty url attribute always ends
                    // in an exception.
                    NodeFromUrl(node, ResolveString(url.Value));
                }
            }
        }

        #region Private

        protected void ResolveVars(XmlNode node)
        {
            // Clearing first means each Load replaces every earlier variable, including ones added
            // with Add.
            _resolvedVars.Clear();
            for(int i = 0; i < node.Count; i++)
            {
                XmlNode child = node.Children[i];

                if (_resolvedVars.ContainsKey(child.Name))
                {
                    throw new System.Exception("Duplicate variables found \"" + child.Name + "\"!");
                }
                else
                {
                    if (child.AttributesCount <= 0)
                        throw new System.Exception("No value found for variable \"" + child.Name + "\" in:\n" + node.ToString());

                    //resolve value by checking all references recursively
                    string resolvedValue = ResolveStringRecursive(child.Attributes[0].Value, node, child.Name);
                    // Because references are looked up in the node tree rather than in
                    // _resolvedVars, a child may refer to a sibling that appears after it.
                    _resolvedVars[child.Name] = resolvedValue;
                }
            }
        }

        protected string ResolveStringRecursive(string str, XmlNode root, string varName)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] != XmlGlobalDeclarator)
                {
                    sb.Append(str[i]);
                    continue;
                }

                string referenceName;
                int end = StringTools.ExtractBetween(str, out referenceName, XmlGlobalDeclarator, i);
                // Without a closing marker the rest is copied as it is.
                if (end < 0) { sb.Append(str, i, str.Length - i); break; }

                // A self-reference is copied back with its markers and the scan resumes at end.
                if (i < end && referenceName != varName)
                {
                    XmlNode refNode;
                    // A name with no matching child in root throws instead of falling back to the
                    // bare name as ResolveString does.
                    if (root.TryFindChild(referenceName, out refNode))
                    {
                        if (refNode.AttributesCount <= 0)
                            throw new System.Exception("No value found for variable \"" + varName + "\" in:\n" + root.ToString());

                        // The referenced value is expanded in full before being spliced in, with
                        // referenceName as the new self-reference guard.
                        sb.Append(ResolveStringRecursive(refNode.Attributes[0].Value, root, referenceName));
                    }
                    else
                    {
                        throw new System.Exception("Couldn't resolve reference \"" + referenceName + "\" in:\n" + root.ToString());
                    }
                }
                else
                {
                    sb.Append(XmlGlobalDeclarator + referenceName + XmlGlobalDeclarator);
                }

                i = end;
            }

            return sb.ToString();
        }

        private void NodeFromFile(XmlNode node, string file)
        {
            if (string.IsNullOrEmpty(file))
                throw new System.Exception("Empty file path string");

            XmlCollection file_collection = new XmlCollection();
            file_collection.LoadFile(file);

            // Merging resolves nothing; the merged children become variables only once Load runs
            // on the node afterwards.
            node.Merge(file_collection.Root);
        }

        private void NodeFromUrl(XmlNode node, string url)
        {
            if (string.IsNullOrEmpty(url))
                throw new System.Exception("Empty url string");

            throw new System.NotSupportedException("Loading from url is not supported");
        }

        #endregion
    }
}
