/*
 * Checks the language database against the apps' shipped text file, and checks the parser on
 * inline strings. ShippedResources finds the resources folder by walking up from this source file.
 * MakeDatabase builds an inactive LanguageDatabase pointed at "Language/Text" and then activates
 * it. The end-to-end test sets the resources variable and a saved English preference, and restores
 * both in finally. Parse calls LoadText into a fresh dictionary with no fallback mappings, so
 * parser rules are checked without a scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using Rapid.Unity.Localization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Localization (006_RapidUnityLocalization) with the apps' shipped language file.
    [Collection("Engine")]
    public class LocalizationTests
    {
        /// <summary>
        /// [CallerFilePath] supplies this file's compile-time path, so the search starts in the
        /// source tree. The loop ends at the filesystem root, where GetDirectoryName returns null,
        /// and then throws.
        /// </summary>
        static string ShippedResources([CallerFilePath] string source = "")
        {
            // The apps' Resources folder, found from this file up to the repository root.
            for (string dir = Path.GetDirectoryName(source); dir != null; dir = Path.GetDirectoryName(dir))
            {
                string res = Path.Combine(dir, "002_ZalteVio", "Resources");
                if (Directory.Exists(res)) return res;
            }
            throw new DirectoryNotFoundException("002_ZalteVio/Resources");
        }

        static LanguageDatabase MakeDatabase()
        {
            var go = new GameObject("Language");
            go.SetActive(false);
            var db = go.AddComponent<LanguageDatabase>();
            db.LanguageFiles = new List<LanguageFileReference> { new LanguageFileReference { ResourcePath = "Language/Text" } };
            // An empty array: no language falls back to another here.
            db.FallbackMappings = new LanguageMapping[0];
            go.SetActive(true);
            return db;
        }

        [Fact]
        public void LanguageDatabase_LoadsTheLanguageFile_AndASwitchIsSavedAndHeardByListeners()
        {
            // Reset first so no earlier database is Current.
            Engine.Reset();
            string saved = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", ShippedResources());
            try
            {
                // English is saved as the preference before the database wakes, so it loads
                // English.
                PlayerPrefs.SetInt(LanguageDatabase.LanguagePreferenceKey, (int)SystemLanguageExtended.English);
                LanguageDatabase db = MakeDatabase();
                // Activating the component made it Current.
                Assert.Same(db, LanguageDatabase.Current);
                Assert.Equal("Level", LanguageDatabase.GetText("Level"));
                // An unknown key returns the given fallback text.
                Assert.Equal("fallback", LanguageDatabase.GetText("NoSuchEntry", "fallback"));

                var label = new GameObject("Label");
                TextMesh mesh = label.AddComponent<TextMesh>();
                label.SetActive(false);
                var dependent = label.AddComponent<TextMeshLanguageDependent>();
                dependent.EntryID = "Yes";
                // Font switching is off; this scene has no LanguageFontCollector.
                dependent.FontDependent = false;
                label.SetActive(true);
                // One step so the label fills in its text.
                Engine.Step();
                Assert.Equal("Yes", mesh.text);

                LanguageDatabase.CurrentLanguage = SystemLanguageExtended.Swedish;
                // A switch stores the new language under the preference key as its enum's int
                // value, and updates the label without a step.
                Assert.Equal((int)SystemLanguageExtended.Swedish, PlayerPrefs.GetInt(LanguageDatabase.LanguagePreferenceKey));
                Assert.Equal("Ja", mesh.text);
                Assert.Equal("Poäng", LanguageDatabase.GetText("Score"));
                Assert.Equal("Swedish", LanguageDatabase.CurrentLanguageString);
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", saved);
                PlayerPrefs.DeleteKey(LanguageDatabase.LanguagePreferenceKey);
            }
        }

        static Dictionary<string, TextEntry> Parse(string data, SystemLanguageExtended language = SystemLanguageExtended.English)
        {
            var result = new Dictionary<string, TextEntry>();
            // Loads one language into the given dictionary under the source name "test", with no
            // mappings and false for the last flag.
            LanguageDatabase.LoadText(language, language.ToString(), data, "test", result, new LanguageMapping[0], false);
            return result;
        }

        [Theory]
        [InlineData("languages=1\nA { one }\n- comment\nA { two }\n", "Duplicate keys found \"A\"")]
        [InlineData("languages=2\nA {\n English { one }\n}\nA {\n English { two }\n}\n", "Duplicate keys found \"A\"")]
        [InlineData("languages=2\nA {\n Eng lish { one }\n}\n", "while parsing language id")]
        [InlineData("languages=1\nA { one\n", "parsing missmatch")]
        public void LoadText_RejectsDuplicateKeysBadLanguageNamesAndOpenBlocks(string data, string message)
        {
            // Assert.Throws matches the exact type, so the parser must throw Exception itself, not
            // a subclass. The cases are a duplicate key in each format, a language name with a
            // space, and a block left open.
            Exception e = Assert.Throws<Exception>(() => Parse(data));
            Assert.Contains(message, e.Message);
        }

        [Fact]
        public void LoadText_AnEntryOnlyInAnUnknownLanguageIsLeftOut_OrTakenFromTheFallback()
        {
            // In the multilang format, A has text only in Klingon, while B has English and
            // Swedish.
            const string data = "multilang=true\nA {\n Klingon { one }\n}\nB {\n English { two }\n Swedish { tva }\n}\n";
            Dictionary<string, TextEntry> english = Parse(data);
            // A has no English text, so it is left out rather than added empty.
            Assert.False(english.ContainsKey("A"));
            Assert.Equal("two", english["B"].Content);
            Assert.Equal("tva", Parse(data, SystemLanguageExtended.Swedish)["B"].Content);

            var mapped = new Dictionary<string, TextEntry>();
            var fallback = new[] { new LanguageMapping { Source = SystemLanguageExtended.AmericanEnglish, ReplaceWith = SystemLanguageExtended.English } };
            // AmericanEnglish is mapped to English, so B takes its English text "two"; A still has
            // none.
            LanguageDatabase.LoadText(SystemLanguageExtended.AmericanEnglish, "AmericanEnglish", data, "test", mapped, fallback, false);
            Assert.Equal("two", mapped["B"].Content);
            Assert.False(mapped.ContainsKey("A"));
        }

        [Fact]
        public void LoadText_ReadsAnEntrysScale_WhateverTheDevicesCulture()
        {
            CultureInfo saved = CultureInfo.CurrentCulture;
            // Swedish culture writes decimals with a comma, so parsing "0.8" with the current
            // culture would misread it.
            CultureInfo.CurrentCulture = new CultureInfo("sv-SE");
            try
            {
                Assert.Equal(0.8f, Parse("languages=1\nA [scale=0.8] { one }\n")["A"].Scale);
            }
            finally
            {
                // Restored in finally so the changed culture never reaches other tests.
                CultureInfo.CurrentCulture = saved;
            }
        }
    }
}
