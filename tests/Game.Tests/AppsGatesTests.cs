using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Behaviours;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using UnityEngine;
using Xunit;
using ZalteVio;
using ZalteVio.Movies;

namespace Game.Tests
{
    using static TestScene;

    // Parts of the apps' scenes, built as a loaded scene holds them.
    public static class AppScene
    {
        /// <summary>
        /// Click source for the popup: its Name carries the digit string that OnClick reads, and
        /// its input methods do nothing.
        /// </summary>
        public class Clickable : IGuiClickable
        {
            public Clickable(string name) { Name = name; }
            public string Name { get; private set; }
            public void OnInput() { }
            public void OnClick() { }
        }

        /// <summary>
        /// Walks up from the directory of the calling source file until an ancestor holds
        /// 002_ZalteVio/Resources; GetDirectoryName returns null past the root, which ends the loop
        /// and leads to the throw.
        /// </summary>
        public static string ShippedResources([CallerFilePath] string source = "")
        {
            for (string dir = Path.GetDirectoryName(source); dir != null; dir = Path.GetDirectoryName(dir))
            {
                string res = Path.Combine(dir, "002_ZalteVio", "Resources");
                if (Directory.Exists(res)) return res;
            }
            throw new DirectoryNotFoundException("002_ZalteVio/Resources");
        }

        // The shipped language file, as the apps' scenes load it.
        public static void MakeLanguage()
        {
            // The resource variable must point at the shipped folder before the database is
            // activated below.
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", ShippedResources());
            // English is forced so the popup spells its digits with the same words DigitNames
            // holds.
            PlayerPrefs.SetInt(LanguageDatabase.LanguagePreferenceKey, (int)SystemLanguageExtended.English);
            var go = new GameObject("Language");
            // The object stays inactive until the file list and mappings are set, because Unity
            // runs a component's startup only once its object is active.
            go.SetActive(false);
            var db = go.AddComponent<LanguageDatabase>();
            db.LanguageFiles = new List<LanguageFileReference> { new LanguageFileReference { ResourcePath = "Language/Text" } };
            db.FallbackMappings = new LanguageMapping[0];
            go.SetActive(true);
        }

        // The four digits the parental gate shows, as one TextMesh row each for names and answers.
        public static ParentLockedPopup MakeParentLock()
        {
            var go = new GameObject("ParentLock");
            go.SetActive(false);
            var popup = go.AddComponent<ParentLockedPopup>();
            popup.Window = go.AddComponent<Scale9Quad>();
            popup.Animator = MakeAnimator(go);
            popup.Fade = MakeFade(go);
            popup.CodeNameFields = new TextMesh[4];
            popup.CodeFields = new TextMesh[4];
            for (int i = 0; i < 4; i++)
            {
                popup.CodeNameFields[i] = new GameObject("Name" + i).AddComponent<TextMesh>();
                popup.CodeFields[i] = new GameObject("Code" + i).AddComponent<TextMesh>();
            }
            go.SetActive(true);
            return popup;
        }

        /// <summary>
        /// The index of each word is its digit value; only zero to eight are listed, so any other
        /// shown word maps to -1, which the gate test rejects.
        /// </summary>
        static readonly string[] DigitNames = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight" };

        // The digits as the popup shows them, spelled out by the language file.
        public static string[] ShownDigits(ParentLockedPopup popup)
        {
            var digits = new string[popup.CodeNameFields.Length];
            for (int i = 0; i < digits.Length; i++)
                digits[i] = Array.IndexOf(DigitNames, popup.CodeNameFields[i].text).ToString();
            return digits;
        }

        public static void EnterCode(ParentLockedPopup popup, string[] digits)
        {
            foreach (string d in digits)
                popup.OnClick(new Clickable(d), default(WorldPointer));
        }

        // The framework's clock (RTime) moves by the engine stand-in's frame time; no runtime ticks it here.
        public static void FrameTime(float dt)
        {
            // A Clock is constructed only while RTime.Clock is null; the instance is not stored
            // here.
            if (RTime.Clock == null) new Clock(true, true);
            // All four deltas get the same value, so scaled, smoothed and real time move alike;
            // the test constructor uses 0.05, twenty frames a second.
            RTime.Delta = RTime.SmoothDelta = RTime.RealDelta = RTime.RealSmoothDelta = dt;
        }

        public static void StopTime()
        {
            // Clears the clock and puts every delta back to one sixtieth of a second.
            RTime.Clock = null;
            RTime.Delta = RTime.SmoothDelta = RTime.RealDelta = RTime.RealSmoothDelta = 1f / 60f;
        }

        // An animator with one short animation that leaves its object where it is.
        public static EaseAnimator2 MakeAnimator(GameObject go) { return MakeAnimator<EaseAnimator2>(go); }

        public static T MakeAnimator<T>(GameObject go) where T : EaseAnimator2
        {
            var animation = new EaseAnimation2();
            // The private keyframe and time fields are set through reflection with Flags; both
            // keys hold scale one, so playing the animation leaves the object unchanged, and at
            // 0.1 s it takes two 0.05 s frames.
            typeof(EaseAnimation2).GetField("startKey", Flags).SetValue(animation, new EaseAnimationKeyframe2 { Scale = Vector2.one });
            typeof(EaseAnimation2).GetField("endKey", Flags).SetValue(animation, new EaseAnimationKeyframe2 { Scale = Vector2.one });
            typeof(EaseAnimation2).GetField("time", Flags).SetValue(animation, 0.1f);
            var collection = ScriptableObject.CreateInstance<EaseAnimationCollection2>();
            collection.Animations = new List<EaseAnimation2> { animation };
            // The caller's active state is restored afterwards; the object is off only while the
            // component is added and given its collection.
            bool active = go.activeSelf;
            go.SetActive(false);
            var animator = go.AddComponent<T>();
            typeof(EaseAnimator2).GetField("_animations", Flags).SetValue(animator, collection);
            // Turned off so the animator never moves its object.
            animator.UsePosition = false;
            go.SetActive(active);
            return animator;
        }

        // A fader over a quad of its own.
        public static ColorTweener MakeFade(GameObject parent)
        {
            var go = new GameObject("Fade");
            // Parented under the given object, so the fade moves with it.
            go.transform.parent = parent.transform;
            go.AddComponent<SpriteQuad>();
            return go.AddComponent<ColorTweener>();
        }

        /// <summary>
        /// Instance non-public lookup for the private animation fields set above.
        /// </summary>
        const System.Reflection.BindingFlags Flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

        // The app-wide parts every app scene holds: camera, popups, loader, streaming.
        public static void MakeSceneParts()
        {
            var cam = new GameObject("Camera");
            // The MainCamera tag lets Camera.main find this camera.
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>().orthographic = true;
            new GameObject("MovieLinker").AddComponent<MovieLinker>();
            new GameObject("FileStreamer").AddComponent<FileStreamer>();
            var loader = new GameObject("Loader");
            loader.SetActive(false);
            loader.AddComponent<PopupLoader>().Animator = MakeAnimator(loader);
            loader.SetActive(true);
            // Builds one ordinary dialog and one error dialog, each inactive until its text,
            // animator and quad are attached.
            foreach (bool error in new[] { false, true })
            {
                var popup = new GameObject("Popup");
                popup.SetActive(false);
                var dialog = popup.AddComponent<PopupDialog>();
                dialog.IsError = error;
                var text = new GameObject("Text");
                text.AddComponent<MeshRenderer>();
                dialog.Text = text.AddComponent<TextMesh>();
                dialog.Animator = MakeAnimator(popup);
                popup.AddComponent<Scale9Quad>();
                popup.SetActive(true);
            }
        }
    }

    // Purchase, parental-lock and expiry gates (002 ZalteVio/): StoreBase on the billing stand-in, which
    // answers unpaid unless the test pays; ParentLockedPopup; ExpiresByDate.
    public class AppsGatesTests : IDisposable
    {
        /// <summary>
        /// Captured when the test object is created, before MakeLanguage can overwrite the
        /// variable.
        /// </summary>
        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");

        public AppsGatesTests()
        {
            Engine.Reset();
            GoogleIAB.Reset();
            PlayerPrefs.DeleteAll();
            AppScene.FrameTime(0.05f);
        }

        public void Dispose()
        {
            GoogleIAB.Reset();
            End(_savedResources);
        }

        MovieStore MakeStore(params string[] skus)
        {
            var go = new GameObject("Store");
            // Left inactive so the test decides when the store starts asking for products.
            go.SetActive(false);
            var store = go.AddComponent<MovieStore>();
            store.Skus = skus;
            return store;
        }

        [Fact]
        public void ParentLock_PassesOnTheShownDigitsAndFailsOnAWrongOne()
        {
            AppScene.MakeLanguage();
            ParentLockedPopup popup = AppScene.MakeParentLock();
            // One run lets the popup start; it must still be hidden before Show.
            Run(1);
            Assert.False(popup.Active);

            var answers = new List<bool>();
            ParentLockedPopup.Show(ok => answers.Add(ok));
            string[] code = AppScene.ShownDigits(popup);
            Assert.DoesNotContain("-1", code);
            AppScene.EnterCode(popup, code);
            Assert.Equal(new[] { true }, answers);
            // After a full correct code, the fourth answer field shows the fourth shown digit.
            Assert.Equal(code[3], popup.CodeFields[3].text);
            Run(4);
            Assert.False(popup.Active);

            ParentLockedPopup.Show(ok => answers.Add(ok));
            code = AppScene.ShownDigits(popup);
            // Adding one modulo nine always gives a different digit within zero to eight: "8"
            // becomes "0", "3" becomes "4".
            string wrong = ((int.Parse(code[1]) + 1) % 9).ToString();
            // Only the first two digits are entered; the wrong second one already fails the gate.
            AppScene.EnterCode(popup, new[] { code[0], wrong });
            Assert.Equal(new[] { true, false }, answers);
            // The failed try ends the popup; its last digit is never asked for.
            Run(4);
            Assert.False(popup.Active);
        }

        [Fact]
        public void ParentLock_RestoresTheHitMaskItFound()
        {
            AppScene.MakeLanguage();
            ParentLockedPopup popup = AppScene.MakeParentLock();
            Run(1);
            // The gate changes HitMask while shown; a wrong first digit ends it, and the test
            // checks the value 5 comes back.
            Control.HitMask = 5;
            ParentLockedPopup.Show(ok => { });
            Assert.NotEqual(5, Control.HitMask);
            AppScene.EnterCode(popup, new[] { ((int.Parse(AppScene.ShownDigits(popup)[0]) + 1) % 9).ToString() });
            Assert.Equal(5, Control.HitMask);
            // HitMask is static and would otherwise carry 5 into later tests.
            Control.HitMask = -1;
        }

        [Theory]
        [InlineData(-1, false, false)]
        [InlineData(-1, true, false)]
        [InlineData(1, false, true)]
        [InlineData(1, true, true)]
        public void ExpiresByDate_DeactivatesItsObjectOnlyAfterItsDate(int days, bool utc, bool stillActive)
        {
            var go = new GameObject("Offer");
            go.SetActive(false);
            var expires = go.AddComponent<ExpiresByDate>();
            // The date is one day before or after now, in UTC or local time to match UseUtcTime;
            // -1 should expire at once and +1 should not.
            DateTime date = (utc ? DateTime.UtcNow : DateTime.Now).AddDays(days);
            expires.UseUtcTime = utc;
            expires.Year = date.Year;
            expires.Month = date.Month;
            expires.Day = date.Day;
            expires.Hour = date.Hour;
            expires.Minute = date.Minute;
            expires.Second = date.Second;
            go.SetActive(true);
            Run(1);
            Assert.Equal(stillActive, go.activeSelf);
            Assert.Equal(!stillActive, expires.HasExpired());
            // Without ActivelyUpdateTicks it checks once, at Start.
            if (stillActive) Assert.False(expires.enabled);
        }

        [Fact]
        public void ExpiresByDate_KeepsCheckingEveryFewTicks()
        {
            var go = new GameObject("Offer");
            go.SetActive(false);
            var expires = go.AddComponent<ExpiresByDate>();
            // Checked every two ticks rather than once; the fields keep whole seconds, so the
            // expiry falls at most a second after now and the 1.1 s sleep passes it.
            expires.ActivelyUpdateTicks = 2;
            DateTime soon = DateTime.Now.AddSeconds(1);
            expires.Year = soon.Year; expires.Month = soon.Month; expires.Day = soon.Day;
            expires.Hour = soon.Hour; expires.Minute = soon.Minute; expires.Second = soon.Second;
            go.SetActive(true);
            Run(1);
            Assert.True(go.activeSelf);
            Assert.True(expires.enabled);
            System.Threading.Thread.Sleep(1100);
            Run(4);
            Assert.False(go.activeSelf);
        }

        [Fact]
        public void Store_AnswersUnpaidUntilTheTestPays()
        {
            MovieStore store = MakeStore("pack1", "pack2");
            var bought = new List<string>();
            var failed = new List<string>();
            GoogleIABManager.purchaseSucceededEvent += p => bought.Add(p.productId);
            GoogleIABManager.purchaseFailedEvent += (e, r) => failed.Add(e);

            store.SetActive(true);
            Assert.True(store.InUse);
            Run(2);
            Assert.True(store.HasRecievedProducts);
            Assert.False(store.FailedRequestProducts);
            Assert.False(store.InUse);
            Assert.Equal("pack2", store.GetProduct("pack2").productId);
            Assert.Null(store.GetProduct("pack3"));

            store.Purchase(1);
            Assert.True(store.InUse);
            Run(2);
            Assert.False(store.InUse);
            Assert.Empty(bought);
            Assert.Single(failed);

            GoogleIAB.PayPurchases = true;
            store.Purchase("pack2");
            Run(2);
            Assert.Equal(new[] { "pack2" }, bought);
            Assert.False(store.IsPurchased);
        }

        [Fact]
        public void Store_WithoutBilling_ReportsFailedProducts()
        {
            // With billing unsupported the product request fails, and the store leaves InUse
            // without any products.
            GoogleIAB.BillingSupported = false;
            MovieStore store = MakeStore("pack1");
            store.SetActive(true);
            Run(2);
            Assert.True(store.FailedRequestProducts);
            Assert.False(store.HasRecievedProducts);
            Assert.False(store.InUse);
        }
    }
}
