/*
 * Holds the active language and the dictionary of translated text entries, parses the plain-text
 * language format into that dictionary, and tells registered listeners when the language changes.
 * Awake picks the language from PlayerPrefs or the device, can force it into an allowed set, and
 * loads every LanguageFiles item in order through LoadFile into the static LoadText parser.
 * Setting Language saves it, clears and reloads all entries, then calls OnLanguageChanged on each
 * listener. The static Current instance, set while the component is enabled, backs the static
 * accessors and LanguageListener registration, so this component's Awake has to run before the
 * listeners' Awake.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using Rapid.Xml;

namespace Rapid.Unity.Localization
{
    /// <summary>
    /// Language database will manage all string keys and text translations and replace data.
    /// </summary>
    [AddComponentMenu("Rapid/Localization/Language Database")]
    public class LanguageDatabase : MonoBehaviour
    {
        /// <summary>
        /// The language is saved under this key as the integer value of SystemLanguageExtended,
        /// both by the Language setter and by Awake when it forces a fallback.
        /// </summary>
        public const string LanguagePreferenceKey = "Language"; // do not change this! It will break your preferences!

        /// <summary>
        /// The current instance of language database, if none is created it returns null
        /// </summary>
        public static LanguageDatabase Current = null;


        /// <summary>
        /// The languages that games should rotate between
        /// </summary>
        public SystemLanguage[] AvailableLanguages;

        /// <summary>
        /// Awake reads this array, not AvailableLanguages, and only when ForceToAvailableLanugages
        /// is set; a saved or device language missing from it is replaced by
        /// DefaultLanguageExtended, and that choice is saved.
        /// </summary>
        public SystemLanguageExtended[] AvailableLanguagesExtended;
        public bool ForceToAvailableLanugages;

        /// <summary>
        /// A list of XML text files that should be loaded from resources.
        /// </summary>
        public TextAsset[] TextFiles;

        /// <summary>
        /// ReloadAllText loads these in list order into one dictionary, so a key defined in two
        /// loaded files throws; the list must be assigned before Awake.
        /// </summary>
        public List<LanguageFileReference> LanguageFiles;

        /// <summary>
        /// Turns on warnings for lookups of missing ids, and is passed to the parser, which then
        /// warns about multi-language entries that have neither the current nor the fallback
        /// language.
        /// </summary>
        public bool DebugMessages = false;

        /// <summary>
        /// The cast keeps Unity's integer value, so it maps to the member of SystemLanguageExtended
        /// with the same number.
        /// </summary>
        public static SystemLanguageExtended DeviceLanguage
        {
            get
            {
                return (SystemLanguageExtended)Application.systemLanguage;
            }
        }

        /// <summary>
        /// Reading works without a database and then reports the device language; writing goes
        /// through the Language setter, so it saves, reloads and notifies listeners.
        /// </summary>
        public static SystemLanguageExtended CurrentLanguage
        {
            get
            {
                if (Current != null)
                    return Current.Language;
                return DeviceLanguage;
            }
            set
            {
                if (Current == null)
                {
                    Debug.LogError("Can't change language: no LanguageDatabase initialized.");
                }
                Current.Language = value;
            }
        }
        /// <summary>
        /// Without a database this falls back to the name of Application.systemLanguage, matching
        /// DeviceLanguage.
        /// </summary>
        public static string CurrentLanguageString
        {
            get
            {
                if (Current != null)
                    return Current.LanguageString;
                return Application.systemLanguage.ToString();
            }
        }

        /// <summary>
        /// Both static lookups dereference Current, so they need an enabled LanguageDatabase; for a
        /// missing id GetText returns defaultText, which is null unless given.
        /// </summary>
        public static string GetText(string id, string defaultText = null)
        {
            return Current.TryGetText(id, defaultText);
        }

        public static TextEntry GetEntry(string id)
        {
            return Current.TryFindEntry(id);
        }

        /// <summary>
        /// Maps entry ids to entries for the current language only; it is rebuilt on every language
        /// change.
        /// </summary>
        public Dictionary<string, TextEntry> TextEntries { get; private set; }

        private SystemLanguageExtended _language = SystemLanguageExtended.Unknown;
        /// <summary>
        /// Setting the same value does nothing, so there is no reload or notification; otherwise
        /// the order is save, reload, then notify, so listeners already see the new text when they
        /// are called.
        /// </summary>
        public SystemLanguageExtended Language
        {
            get
            {
                return _language;
            }
            set
            {
                if (value == _language)
                    return;
                _language = value;
                _languageString = _language.ToString();
                PlayerPrefs.SetInt(LanguagePreferenceKey, (int)_language);
                ReloadAllText();
                for (int i = 0; i < Listeners.Count; i++)
                {
                    Listeners[i].OnLanguageChanged(_language);
                }
            }
        }

        /// <summary>
        /// Only DefaultLanguageExtended is read by the code here, by Awake and
        /// RevertToDefaultLanguage.
        /// </summary>
        public SystemLanguage DefaultLanguage = SystemLanguage.English;
        public SystemLanguageExtended DefaultLanguageExtended = SystemLanguageExtended.English;

        private string _languageString = "Unknown";
        /// <summary>
        /// Cached enum name of Language, kept in step by Awake and the setter; TextEntry.FromXml
        /// uses it as the name of the XML child to read.
        /// </summary>
        public string LanguageString
        {
            get
            {
                return _languageString;
            }
        }

        /// <summary>
        /// Sets _language directly instead of through the setter, so no listener is called here and
        /// the preference is only rewritten when the language had to be forced. Example: a saved
        /// value of 34, Spanish, with ForceToAvailableLanugages set and only English in
        /// AvailableLanguagesExtended ends as English, and English is saved.
        /// </summary>
        private void Awake()
        {
            Current = this;
            Listeners = new List<ILanguageDependent>(64);
            TextEntries = new Dictionary<string, TextEntry>(512);

            if (PlayerPrefs.HasKey(LanguagePreferenceKey))
                _language = (SystemLanguageExtended)PlayerPrefs.GetInt(LanguagePreferenceKey);
            else
                _language = DeviceLanguage;


            if (ForceToAvailableLanugages)
            {
                bool found = false;
                for (int i = 0; i < AvailableLanguagesExtended.Length; i++)
                {
                    if (_language == AvailableLanguagesExtended[i])
				    {
					    found = true;
					    break;
				    }
                }
			    if (!found)
			    {
				    _language = DefaultLanguageExtended;
				    PlayerPrefs.SetInt(LanguagePreferenceKey, (int)_language);
			    }
            }
            _languageString = _language.ToString();

            ReloadAllText();
        }

        /// <summary>
        /// The dictionary is cleared rather than replaced, so anyone holding TextEntries keeps
        /// seeing the live collection; each file is parsed for the current _language.
        /// </summary>
        public void ReloadAllText()
        {
            if (TextEntries == null)
                TextEntries = new Dictionary<string, TextEntry>(128);
            TextEntries.Clear();
            for (int i = 0; i < LanguageFiles.Count; i++ )
            {
                LoadFile(LanguageFiles[i]);
            }
        }

        /// <summary>
        /// A file flagged as holding one language is skipped unless that language is exactly the
        /// current one, so fallback mappings only take effect inside files that hold several
        /// languages.
        /// </summary>
        public void LoadFile(LanguageFileReference file)
        {
            if (file.ContainsOneLanguage && file.LanguageExtended != _language)
                return;
            LoadText(_language, _language.ToString(), file.GetText(), file.Name, TextEntries,
                FallbackMappings,
                DebugMessages);
        }

        /// <summary>
        /// Current follows whichever instance was enabled last and becomes null on disable or quit;
        /// after that the static GetText and GetEntry can't be used, and CurrentLanguage reports
        /// the device language.
        /// </summary>
        private void OnEnable()
        {
            Current = this;
        }
        private void OnDisable()
        {
            Current = null;
        }
        private void OnApplicationQuit()
        {
            Current = null;
        }

        /// <summary>
        /// Both revert methods go through the Language setter, so they save, reload and notify
        /// unless the language is already the target.
        /// </summary>
        public void RevertToDefaultLanguage()
        {
            Language = DefaultLanguageExtended;
        }
        public void RevertToDeviceLanguage()
        {
            Language = DeviceLanguage;
        }

        /// <summary>
        /// Returns null for an unknown id; id must not be null, since Dictionary.TryGetValue throws
        /// on a null key.
        /// </summary>
        public TextEntry TryFindEntry(string id)
        {
            TextEntry result = null;
            TextEntries.TryGetValue(id, out result);
            if (DebugMessages)
            {
                if (result == null)
                    Debug.LogWarning("Could not find language entry \"" + id + "\"");
            }
            return result;
        }
        /// <summary>
        /// Unlike the overload below, a missing id yields an empty string rather than a
        /// caller-chosen default.
        /// </summary>
        public string TryGetText(string id)
        {
            TextEntry entry = null;
            TextEntries.TryGetValue(id, out entry);
            if (DebugMessages)
            {
                if (entry == null)
                    Debug.LogWarning("Could not find language entry \"" + id + "\"");
            }
            if (entry != null)
                return entry.Content;
            return string.Empty;
        }

        public string TryGetText(string id, string defaultText)
        {
            TextEntry entry = null;
            TextEntries.TryGetValue(id, out entry);
            if (DebugMessages)
            {
                if (entry == null)
                    Debug.LogWarning("Could not find language entry \"" + id + "\"");
            }
            if (entry != null)
                return entry.Content;
            return defaultText;
        }

        /// <summary>
        /// Filled by LanguageListener components in their Awake and called in list order by the
        /// Language setter; it is created in Awake, so it is null before then.
        /// </summary>
        public List<ILanguageDependent> Listeners;

        /// <summary>
        /// For each source language, gives the language whose section the parser reads when an
        /// entry has no section for the source; the first mapping with a matching Source is used.
        /// </summary>
        public LanguageMapping[] FallbackMappings;

        /// <summary>
        /// Adds one entry per child node of entries, keyed by the child's name, to whatever is
        /// already loaded; each TextEntry reads the child element named after LanguageString. A
        /// second child with the same name makes Add throw, which is reported as an existing entry.
        /// </summary>
        public void LoadText(XmlNode entries)
        {
            if (entries == null)
                return;
            TextEntries = TextEntries ?? new Dictionary<string, TextEntry>();
            for (int i = 0; i < entries.Count; i++ )
            {
                XmlNode entryNode = entries.GetChild(i);
                try
                {
                    TextEntries.Add(entryNode.Name, new TextEntry(entryNode));
                }
                catch
                {
                    throw new Exception("Entry \"" + entryNode.Name + "\" already exists in language database.");
                }
            }
        }

        /// <summary>
        /// Parses one file in a brace-based text format into result. The first token, up to '=', is
        /// a header: multilang=true, or languages=N with N above 1, turns on multi-language mode,
        /// and anything else leaves it off. Entries then read key [scale=0.8 trim=0] {text}, or in
        /// multi-language mode key { English {Hello} German [scale=0.8] {Hallo} }, and lines
        /// starting with '-' are comments. The section named currLang is read; if there is none,
        /// the section of the language mapped from currLangId is read, and otherwise the entry is
        /// skipped.
        /// </summary>
        public static void LoadText(SystemLanguageExtended currLangId, string currLang, string data, string source,
            Dictionary<string, TextEntry> result,
            LanguageMapping[] fallbackMappings,
            bool printWarnings)
        {
            // Null or empty data loads nothing and leaves result untouched.
            if (string.IsNullOrEmpty(data))
                return;

            int pos = 0;
            StringBuilder builder = new StringBuilder(1024);
            bool multiLang = false;
            int endTest = 0;
            // Reads the header name up to '='; the pos++ after it steps over the '=' itself.
            StringTools.ReadUntil(builder, ref pos, data.Length, data, '=', true);
            pos++;
            string option = builder.ToString();
            builder.Length = 0;
            if (StringTools.EqualsAnyCase(option, "multilang"))
            {
                StringTools.ReadUntilAny(builder, ref pos, data.Length, data, " \t\r\n", false);
                multiLang = builder.EqualsString("true");
            }
            else if (StringTools.EqualsAnyCase(option, "languages"))
            {
                StringTools.ReadUntilAny(builder, ref pos, data.Length, data, " \t\r\n", false);
                int res = 0;
                if (int.TryParse(builder.ToString(), out res))
                {
                    multiLang = res > 1;
                }
            }
            builder.Length = 0;
            // Steps past the character that ended the header value, so scanning starts on the next
            // one.
            pos++;
            builder.Length = 0;

            // State carried between ReadLanguage passes: where the fallback language's bracket
            // sits, and whether the entry's own language is still being looked for.
            int fallbackLanguageStart = -1;
            bool fallbackMappingFound = false;
            bool entryInCurrLanguage = true;
            SystemLanguageExtended fallbackLanguage = SystemLanguageExtended.Unknown;
            string fallbackLaguageText = null;
            
            // Only the first mapping whose Source is the current language counts; with no match, a
            // multi-language entry without a current-language section is dropped.
            for (int i = 0; i < fallbackMappings.Length; i++)
            {
                if (currLangId == fallbackMappings[i].Source)
                {
                    fallbackMappingFound = true;
                    fallbackLanguage = fallbackMappings[i].ReplaceWith;
                    fallbackLaguageText = fallbackLanguage.ToString();
                    break;
                }
            }
            // Trimming is on by default and is reset to on after each stored entry, so trim=0
            // affects only the entry it appears on.
            bool trimWhite = true;
            TextEntry current = null;
            ParseState state = ParseState.Scan;
            // entryLang is the section name sought for the current entry; ReadLanguage switches it
            // to the fallback name when it rewinds.
            string entryLang = currLang;
            // Each state's inner loop stops on the character that triggers the next state, and
            // this loop's pos++ then steps over it, so the next state begins just after a '{', '['
            // or key terminator.
            for (; pos < data.Length; pos++)
            {
                switch (state)
                {
                    // Entered from Scan on a stray brace; it records the position for the error
                    // report and ends the loop, and the state check after the loop throws.
                    case ParseState.ParseError:
                        {
                            endTest = pos - 1;
                            pos = data.Length;
                        }
                        break;

                    #region Scanning
                    // Skips whitespace and control characters between entries; '-' skips a whole
                    // comment line, a brace outside an entry is an error, and any other character
                    // starts a key.
                    case ParseState.Scan:
                        {
                            while (pos < data.Length)
                            {
                                char ch = data[pos];
                                if (!ch.IsWhiteSpaceOrNewLine() && !char.IsControl(ch))
                                {
                                    bool next = false;
                                    switch (ch)
                                    {
                                        case '-':
                                            {
                                                // comment line
                                                StringTools.ScanUntilNewline(data, ref pos);
                                            }
                                            break;

                                        // error case
                                        case '{': { next = true; endTest = pos; state = ParseState.ParseError; } break;
                                        case '}': { next = true; endTest = pos; state = ParseState.ParseError; } break;

                                        default:
                                            {
                                                next = true;
                                                state = ParseState.ReadKey;
                                                builder.Append(ch);
                                            }
                                            break;
                                    }
                                    if (next)
                                        break;
                                }
                                pos++;
                            }
                        }
                        break;
                    #endregion

                    #region Scanning Clause
                    // Reached when whitespace ends a key; everything up to the entry's '{' or '['
                    // is skipped, so text between the key and its brackets is ignored.
                    case ParseState.ScanClause:
                        {
                            while (pos < data.Length)
                            {
                                char ch = data[pos];
                                if (ch == '{')
                                {
                                    state = multiLang ? ParseState.ReadLanguage : ParseState.ReadContent;
                                    break;
                                }
                                else if (ch == '[')
                                {
                                    state = ParseState.ReadParams;
                                    break;
                                }
                                pos++;
                            }
                        }
                        break;
                    #endregion

                    #region Read Key
                    // Collects the key until whitespace, '[' or '{'. The key is checked against
                    // result here, so a key already loaded from an earlier file in ReloadAllText
                    // fails before its content is read.
                    case ParseState.ReadKey:
                        {
                            while (pos < data.Length)
                            {
                                char ch = data[pos];
                                bool set = false;
                                if (ch.IsWhiteSpaceOrNewLine())
                                {
                                    state = ParseState.ScanClause;
                                    set = true;

                                }
                                else if (ch == '[')
                                {
                                    state = ParseState.ReadParams;
                                    set = true;

                                }
                                else if (ch == '{')
                                {
                                    state = multiLang ? ParseState.ReadLanguage : ParseState.ReadContent;
                                    set = true;
                                }

                                if (set)
                                {
                                    if (builder.Length <= 0)
                                    {
                                        throw new Exception("Missing key name at [" + data.LineInfoAtIndex(pos) + "] in file " + source);
                                    }
                                    current = new TextEntry();
                                    current.Id = builder.ToString();
                                    builder.Length = 0;
                                    
                                    if (result.ContainsKey(current.Id))
                                    {
                                        throw new Exception("Duplicate keys found \""
                                            + current.Id + "\" at ["
                                            + data.LineInfoAtIndex(pos) + "] in file " + source);
                                    }
                                    break;
                                }
                                builder.Append(ch);
                                pos++;
                            }
                        }
                        break;
                    #endregion

                    #region Read Params
                    // Reads name=value pairs up to ']', with names lower-cased, so Scale=2 and
                    // scale=2 both work; after ']' it moves to the next '{' and reads content.
                    case ParseState.ReadParams:
                        {
                            while (pos < data.Length)
                            {
                                char ch = data[pos];
                                if (ch == ']')
                                {
                                    StringTools.ScanUntil(data, ref pos, '{');
                                    state = ParseState.ReadContent;
                                    break;
                                }
                                else if (!char.IsControl(ch) && !char.IsWhiteSpace(ch))
                                {
                                    if (!StringTools.ReadLowerCaseUntil(builder, ref pos, data.Length, data, '=', true))
                                    {
                                        throw new Exception("No matching '=' found after param \"" + builder.ToString() + "\" in file " + source);
                                    }
                                    if (builder.Length > 0)
                                    {
                                        pos++;
                                        if (builder.EqualsString("scale"))
                                        {
                                            builder.Length = 0;
                                            StringTools.ReadUntilAny(builder, ref pos, data.Length, data, " \t]", false);
                                            // Steps back one so the loop's pos++ lands on the
                                            // terminator, letting a ']' right after the value end
                                            // the list. Example: scale=0.8 parses with the
                                            // invariant culture to 0.8, which
                                            // TextMeshLanguageDependent multiplies with its base
                                            // character size.
                                            pos--;
                                            string scalestr = builder.ToString();
                                            if (!float.TryParse(scalestr, NumberStyles.Float, CultureInfo.InvariantCulture, out current.Scale))
                                            {
                                                throw new Exception("Unable to parse scale from " + scalestr);
                                            }
                                        }
                                        if (builder.EqualsString("trim"))
                                        {
                                            builder.Length = 0;
                                            StringTools.ReadUntilAny(builder, ref pos, data.Length, data, " \t]", false);
                                            pos--;
                                            // Only a value starting with '0' turns trimming off;
                                            // trim=1, trim=false or any other value leaves it on.
                                            if (builder.Length >= 1 && builder[0] == '0')
                                            {
                                                trimWhite = false;
                                            }
                                        }
                                        builder.Length = 0;
                                    }
                                }
                                pos++;
                            }
                        }
                        break;
                    #endregion

                    #region Scan New-Line
                    case ParseState.ScanNewLine:
                        {
                            while (pos < data.Length)
                            {
                                if (StringTools.IsNewlineAtIndex(data, ref pos))
                                {
                                    state = ParseState.ReadContent;
                                    break;
                                }
                                char ch = data[pos];
                                if (ch.IsPrintAndNotWhite())
                                {
                                    state = ParseState.ReadContent;
                                    pos--;
                                    break;
                                }
                                pos++;
                            }
                        }
                        break;
                    #endregion

                    #region Read Language
                    // Reads language ids inside a multi-language entry. A matching id moves on to
                    // its parameters or content, the fallback language's bracket position is
                    // remembered, and every other section is skipped to its '}'. Reaching the
                    // entry's own '}' without a match rewinds to the fallback bracket if one was
                    // seen; otherwise the entry is dropped. Example: with currLang French and a
                    // mapping from French to English, in key { English {Hello} German {Hallo} }
                    // the English bracket is noted, German is skipped, and at the final '}'
                    // parsing rewinds and reads Hello.
                    case ParseState.ReadLanguage:
                        {
                            entryLang = currLang;
                            fallbackLanguageStart = -1;
                            entryInCurrLanguage = true;
                            char ch = (char)0;
                            bool isValidLang = false;
                            bool fallbackLanguageDetected = false;
                            while (pos < data.Length)
                            {
                                ch = data[pos];
                                if (ch == '}')
                                {
                                    if (fallbackMappingFound && fallbackLanguageStart >= 0)
                                    {
                                        entryLang = fallbackLaguageText;
                                        builder.Length = 0;
                                        pos = fallbackLanguageStart;
                                        state = fallbackLanguageDetected ? ParseState.ReadParams : ParseState.ReadContent;
                                    }
                                    else
                                    {
                                        if (printWarnings)
                                        {
                                            Debug.LogWarning("No language found for entry \"" + current.Id + "\", current language: \"" + currLang + "\".");
                                        }
                                        state = ParseState.Scan;
                                    }
                                    break;
                                }
                                else if (ch == '[' || ch == '{')
                                {
                                    isValidLang = false;
                                    endTest = pos;
                                    var lang = builder.ToStringTrimmed(" \t\r\n");
                                    builder.Length = 0;
                                    // Ids compare case-sensitively with the enum name, such as
                                    // English or LatinAmericanSpanish.
                                    if (lang == entryLang)
                                    {
                                        state = ch == '[' ? ParseState.ReadParams : ParseState.ReadContent;
                                        break;
                                    }
                                    else if (entryInCurrLanguage)
                                    {
                                        if (fallbackMappingFound)
                                        {
                                            if (lang == fallbackLaguageText)
                                            {
                                                entryInCurrLanguage = false;
                                                fallbackLanguageDetected = ch == '[';
                                                fallbackLanguageStart = pos;
                                            }
                                        }
                                    }
                                    StringTools.ScanUntil(data, ref pos, '}');
                                }
                                else if (ch.IsPrintAndNotWhite())
                                {
                                    // isValidLang means an id has been ended by whitespace, so a
                                    // second word before the bracket, as in Latin American,
                                    // throws.
                                    if (isValidLang)
                                    {
                                        throw new Exception("Invalid character '" + ch + "' code: " + (int)ch + " while parsing language id: \"" + builder.ToString() + "\" at [" + data.LineInfoAtIndex(pos) + "] in file " + source);
                                    }
                                    builder.Append(ch);
                                }
                                else
                                {
                                    isValidLang = builder.Length > 0;
                                }
                                pos++;
                            }
                        }
                        continue;
                    #endregion
   
                    #region Read Content
                    // Content runs to the first '}' with no escape, so entry text can't contain
                    // that character; it is trimmed of spaces, tabs and line breaks unless trim=0
                    // was given.
                    case ParseState.ReadContent:
                        {
                            while (pos < data.Length)
                            {
                                char ch = data[pos];
                                if (ch == '}')
                                {
                                    current.Content = trimWhite ? builder.ToStringTrimmed(" \t\n\r") : builder.ToString();
                                    builder.Length = 0;
                                    if (result.ContainsKey(current.Id))
                                    {
                                        throw new Exception("Duplicate entries: \"" + builder.ToString() + "\" in " + source);
                                    }
                                    result.Add(current.Id, current);
                                    current = null;
                                    trimWhite = true;
                                    // In multi-language mode the rest of the entry is skipped:
                                    // base0 is true at the entry's own level, each '{' of a later
                                    // section clears it and that section's '}' sets it back, and a
                                    // '}' at entry level ends the entry. The entry is stored
                                    // before this skip, so later sections never replace it.
                                    if (multiLang)
                                    {
                                        bool base0 = true;
                                        pos++;
                                        while (pos < data.Length)
                                        {
                                            ch = data[pos];
                                            if (ch == '}')
                                            {
                                                if (base0)
                                                    break;
                                                else
                                                    base0 = true;
                                            }
                                            else if (ch == '{')
                                                base0 = false;
                                            pos++;
                                        }
                                    }
                                    state = ParseState.Scan;
                                    break;
                                }
                                builder.Append(ch);
                                pos++;
                            }
                        }
                        break;
                        #endregion
                }
            }

            // A file that ends inside an entry, or after a stray brace, leaves a state other than
            // Scan; the exception gives the position and the count of each bracket kind, to help
            // find the unbalanced one.
            if (state != ParseState.Scan)
            {
                throw new Exception("Error, parsing missmatch (state)" + state + " in " + source + " at " + data.LineInfoAtIndex(endTest) + "\n'" + builder.ToString() + "'\nDIAGNOSTICS: multiLang="
                    + multiLang + "\t{} [] count: " + StringTools.CountInstances(data, '{') + "," + StringTools.CountInstances(data, '}') + " " + StringTools.CountInstances(data, '[') + "," + StringTools.CountInstances(data, ']'));
            }
        }


        /// <summary>
        /// Modes of the LoadText parser, stored as a byte; ParseError is the terminal state, which
        /// ends parsing with an exception.
        /// </summary>
        private enum ParseState : byte
        {
            Scan = 0,
            ScanLang,
            ScanClause,
            GoToEndClause,
            ReadKey,
            ReadParams,
            ScanNewLine,
            ReadLanguage,
            ReadContent,

            ParseError,
        }
    }
}
