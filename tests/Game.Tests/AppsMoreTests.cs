/*
 * Builds each movie app screen and the second WelvoRia app on an inactive GameObject, fills its
 * fields, activates it and checks layout, lock icons, saved prefs or purchase state. The
 * constructor resets the billing service, sets the language, and makes a card resource folder and
 * scene with the "car" and "truck" sprites. Dispose resets billing and Control.HitMask, restores
 * the resources variable and deletes the folder. The AddPool helpers register pools whose prefabs
 * sit under an inactive parent, and LockIcons counts the lock icons a screen has placed under an
 * item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using UnityEngine;
using Xunit;
using ZalteVio;
using ZalteVio.Movies;
using ZalteVio.WelvoRia;
using GuiButton = Rapid.Unity.Gui.Button;
using Sprite = Rapid.Sprites.Sprite;

namespace Game.Tests
{
    using static TestScene;

    // Movie app screens (MoviesScreen, GamesScreen, PrizeScreen, LanguagePopup) and the second
    // WelvoRia app (WelvoRiaAppSprak), on scenes built as the apps' would be.
    public class AppsMoreTests : IDisposable
    {
        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        readonly string _resources;

        public AppsMoreTests()
        {
            Begin();
            // Billing is reset here and in Dispose, so purchases and the PayPurchases flag from
            // one test do not reach the next.
            GoogleIAB.Reset();
            AppScene.MakeLanguage();
            // The sprites "car" and "truck", and the pool "Card", from a sheet of the test's own.
            _resources = AppsBookTests.CardsResources("AppsMoreTests");
            AppsBookTests.CardsScene(_resources);
        }

        public void Dispose()
        {
            GoogleIAB.Reset();
            // The LanguagePopup test sets the static HitMask, so it is put back to -1 after every
            // test.
            Control.HitMask = -1;
            End(_savedResources);
            Directory.Delete(_resources, true);
        }

        // A pool of blank prefabs with the given components, kept out of play as a prefab asset is.
        static void AddPool(string id, params Type[] components)
        {
            AddPool(id, p => { foreach (Type t in components) p.AddComponent(t); });
        }

        static void AddPool(string id, Action<GameObject> make)
        {
            // The prefab stays active itself but sits under an inactive parent, so none of its
            // scripts run while it waits in the pool.
            var assets = new GameObject("Prefabs");
            assets.SetActive(false);
            var prefab = new GameObject(id);
            make(prefab);
            prefab.transform.parent = assets.transform;
            PoolCollector.Current.Add(new Pool(prefab, 0, 8, false, false, false, "Generic", false, false), null);
        }

        /// <summary>
        /// Counts the active direct children that carry a SpriteEdit, which on these screens are
        /// the placed lock icons; an item with no children counts 0.
        /// </summary>
        static int LockIcons(Transform t)
        {
            int n = 0;
            foreach (Transform c in t) if (c.gameObject.activeSelf && c.GetComponent<SpriteEdit>() != null) n++;
            return n;
        }

        [Fact]
        public void MoviesScreen_ListsPlayableMoviesFirst_AndALockedOneDoesNotPlay()
        {
            AddPool("MovieIcon", typeof(PooledObject), typeof(SpriteEdit), typeof(GuiButton), typeof(MovieTag));
            AddPool("LockIcon", typeof(PooledObject), typeof(SpriteEdit));
            var paid = new MovieInfo { Id = "car" };
            var free = new MovieInfo { Id = "truck", Free = true };
            var go = new GameObject("Movies");
            go.SetActive(false);
            var screen = go.AddComponent<MoviesScreen>();
            // The paid movie is listed first, so the order checked below comes from the screen's
            // sorting, not from this array.
            screen.Movies = new[] { paid, free };
            screen.Pages = new[] { new GameObject("Page").transform };
            screen.PageCenterOffset = new Vector2(100, 100);
            screen.MovieIconPool.Id = "MovieIcon";
            screen.LockIconPool.Id = "LockIcon";
            go.SetActive(true);

            var icons = new List<Transform>();
            foreach (Transform t in screen.Pages[0]) icons.Add(t);
            Assert.Equal(2, icons.Count);
            Assert.Same(free, icons[0].GetComponent<MovieTag>().Data);
            // With PageCenterOffset (100, 100) the first slot sits at x = -100 and the next at x =
            // 0, 100 units apart on the row at y = 100.
            Assert.Equal(new Vector3(-100, 100, 0), icons[0].localPosition);
            Assert.Equal(new Vector3(0, 100, 0), icons[1].localPosition);
            Assert.Equal(0, LockIcons(icons[0]));
            Assert.Equal(1, LockIcons(icons[1]));

            // Clicking the locked icon must not start playback; after 20 frames the error popup
            // shows the LockedMovies text.
            screen.OnClick(icons[1].GetComponent<GuiButton>(), default(WorldPointer));
            Run(20);
            Assert.False(MovieLinker.Instance.IsPlaying);
            Assert.Equal(LanguageDatabase.GetText("LockedMovies"), PopupDialog.ErrorInstance.Text.text);

            // Bought: the movie keeps its key and the rebuilt page shows it unlocked.
            paid.Unlock();
            // Turning the object off and on again rebuilds the page, which now places no lock
            // icons.
            go.SetActive(false);
            go.SetActive(true);
            foreach (Transform t in screen.Pages[0]) Assert.Equal(0, LockIcons(t));
        }

        [Fact]
        public void MoviesScreen_FillsItsLastPageToTheLastSlot()
        {
            AddPool("MovieIcon", typeof(PooledObject), typeof(SpriteEdit), typeof(GuiButton), typeof(MovieTag));
            AddPool("LockIcon", typeof(PooledObject), typeof(SpriteEdit));
            var go = new GameObject("Movies");
            go.SetActive(false);
            var screen = go.AddComponent<MoviesScreen>();
            screen.Movies = new MovieInfo[9];
            // All free, so no lock icons are added; ids alternate between the two sprites the
            // resources hold.
            for (int i = 0; i < 9; i++) screen.Movies[i] = new MovieInfo { Id = i % 2 == 0 ? "car" : "truck", Free = true };
            screen.Pages = new[] { new GameObject("Page").transform };
            screen.MovieIconPool.Id = "MovieIcon";
            screen.LockIconPool.Id = "LockIcon";
            go.SetActive(true);

            // Nine movies fill the one 3 x 3 page exactly.
            screen.UpdatePages();
            Assert.Equal(9, screen.Pages[0].childCount);
        }

        [Fact]
        public void GamesScreen_PutsUnlockedGamesFirst_AndRefusesALockedOne()
        {
            AddPool("LockIcon", typeof(PooledObject), typeof(SpriteEdit));
            var go = new GameObject("Games");
            go.SetActive(false);
            var screen = go.AddComponent<GamesScreen>();
            screen.Pages = new[] { new GameObject("Page").transform };
            screen.RackSlots = new Vector2[9];
            // Slot i sits at x = 10 * i, so a game's x position shows which slot it got.
            for (int i = 0; i < 9; i++) screen.RackSlots[i] = new Vector2(i * 10, 0);
            screen.LockIconPool.Id = "LockIcon";
            screen.Games = new ZalteVio.Movies.GameInfo[3];
            for (int i = 0; i < 3; i++)
            {
                var item = new GameObject("game" + (i + 1));
                item.AddComponent<GuiButton>();
                screen.Games[i] = new ZalteVio.Movies.GameInfo { MenuItem = item, Sprite = item.AddComponent<Sprite>(), PrefId = "game" + (i + 1), Free = i == 0 };
            }
            // game1 is free and game3 is unlocked by its pref key, leaving game2 the only locked
            // game.
            PlayerPrefs.SetInt("game3", 1);
            go.SetActive(true);

            Transform[] t = Array.ConvertAll(screen.Games, g => g.Sprite.transform);
            // Unlocked games take the first slots in list order: game1 at x = 0, game3 at x = 10,
            // and the locked game2 last at x = 20.
            Assert.Equal(new[] { 0f, 10f, 20f }, new[] { t[0].localPosition.x, t[2].localPosition.x, t[1].localPosition.x });
            Assert.Equal(1, LockIcons(t[1]));
            // The locked game's sprite is tinted grey (70, 70, 70) as well as getting a lock icon.
            Assert.Equal((Color32)new Color32(70, 70, 70, 255), (Color32)screen.Games[1].Sprite.Tint);

            screen.OnClick(screen.Games[1].MenuItem.GetComponent<GuiButton>(), default(WorldPointer));
            Assert.Equal(LanguageDatabase.GetText("LockedGames"), PopupDialog.ErrorInstance.Text.text);
        }

        [Fact]
        public void PrizeScreen_ShowsEachTiersMedals_AndFullRowsGrantTheBonusOnce()
        {
            PlayerPrefs.SetInt(PrizeScreen.GoldKey, 10);
            PlayerPrefs.SetInt(PrizeScreen.SilverKey, 10);
            PlayerPrefs.SetInt(PrizeScreen.BronzeKey, 8);
            // A gold past a full row also adds a silver, which cascades to a bronze.
            PrizeScreen.RewardGold();
            // Traced: gold 10 becomes 11, the extra silver turns 10 into 11, and the cascade lifts
            // bronze from 8 to 9.
            Assert.Equal(11, PlayerPrefs.GetInt(PrizeScreen.GoldKey));
            Assert.Equal(11, PlayerPrefs.GetInt(PrizeScreen.SilverKey));
            Assert.Equal(9, PlayerPrefs.GetInt(PrizeScreen.BronzeKey));

            var go = new GameObject("Prizes");
            go.SetActive(false);
            var screen = go.AddComponent<PrizeScreen>();
            // Makes a row of PrizeScreen.MaxIcons fresh SpriteEdit icons for one tier.
            Func<SpriteEdit[]> row = () => Array.ConvertAll(new int[PrizeScreen.MaxIcons], i => new GameObject("Icon").AddComponent<SpriteEdit>());
            screen.BronzeIcons = row();
            screen.SilverIcons = row();
            screen.GoldIcons = row();
            // Every tier shows "car" for an earned medal and "truck" for a blank slot, so a slot's
            // sprite id tells which it is.
            screen.BronzeSprite = screen.SilverSprite = screen.GoldSprite = "car";
            screen.BronzeBlankSprite = screen.SilverBlankSprite = screen.GoldBlankSprite = "truck";
            screen.BonusBox = new GameObject("BonusBox");
            screen.BonusReward = new GameObject("BonusReward");
            go.SetActive(true);
            Run(4);
            // Bronze 9 fills slots 0 to 8 and leaves slot 9 blank, while gold 11 reaches slot 9.
            // With bronze short, the bonus box shows and no bonus key is saved yet.
            Assert.Equal("car", screen.BronzeIcons[8].SpriteType.Id);
            Assert.Equal("truck", screen.BronzeIcons[9].SpriteType.Id);
            Assert.Equal("car", screen.GoldIcons[9].SpriteType.Id);
            Assert.True(screen.BonusBox.activeSelf);
            Assert.False(PlayerPrefs.HasKey(PrizeScreen.BonusId));

            // Bronze 9 becomes 10, completing every row; after the off-on toggle the screen counts
            // again, shows the reward, stores BonusId as 1 and opens the BonusUnlocked popup.
            PrizeScreen.RewardBronze();
            go.SetActive(false);
            go.SetActive(true);
            Run(4);
            Assert.False(screen.BonusBox.activeSelf);
            Assert.True(screen.BonusReward.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt(PrizeScreen.BonusId));
            Assert.Equal(LanguageDatabase.GetText("BonusUnlocked"), PopupDialog.Instance.Text.text);
        }

        [Fact]
        public void LanguagePopup_LaysOutAFlagPerEnabledLanguage_AndAPickSetsTheLanguage()
        {
            // Each flag prefab carries a LanguageButton wired to its own sprite and button.
            AddPool("Flag", p =>
            {
                var b = p.AddComponent<LanguageButton>();
                b.FlagIcon = p.AddComponent<Sprite>();
                b.FlagButton = p.AddComponent<GuiButton>();
            });

            var go = new GameObject("LanguagePopup");
            go.SetActive(false);
            var popup = go.AddComponent<LanguagePopup>();
            popup.Animator = AppScene.MakeAnimator(go);
            popup.Fade = AppScene.MakeFade(go);
            popup.Anchor = new GameObject("Anchor").transform;
            popup.LangButtonPool.Id = "Flag";
            popup.AvailableLanguages = new[] { SystemLanguageExtended.English, SystemLanguageExtended.Swedish, SystemLanguageExtended.German, SystemLanguageExtended.French };
            // German is disabled, so only three of the four languages get a flag.
            popup.EnabledLanguages = new[] { true, true, false, true };
            popup.FlagIcons = new[] { "car", "truck", "car", "car" };
            popup.ContainerWidth = 200;
            // A 200-wide container with two columns gives 100-unit cells: cell centres fall at x =
            // -50 and 50, rows at y = 50 then -50, all at z = -1.
            popup.XColumns = 2;
            go.SetActive(true);

            var flags = new List<Transform>();
            // Only active children count, so pooled objects left inactive under the anchor are not
            // taken for flags.
            foreach (Transform t in popup.Anchor) if (t.gameObject.activeSelf) flags.Add(t);
            Assert.Equal(new[] { "English", "Swedish", "French" }, flags.ConvertAll(t => t.name));
            // Two 100-unit cells a row; the third flag starts the second row under the first.
            Assert.Equal(new Vector3(-50, 50, -1), flags[0].localPosition);
            Assert.Equal(new Vector3(50, 50, -1), flags[1].localPosition);
            Assert.Equal(new Vector3(-50, -50, -1), flags[2].localPosition);

            int done = 0;
            // HitMask is set to 5 before the popup opens; the popup changes it while shown, and a
            // pick must put back 5 and call the callback once.
            Control.HitMask = 5;
            LanguagePopup.ShowPopup(() => done++);
            Assert.True(popup.Active);
            Assert.NotEqual(5, Control.HitMask);
            popup.OnClick(flags[1].GetComponent<GuiButton>(), default(WorldPointer));
            Assert.Equal(SystemLanguageExtended.Swedish, LanguageDatabase.CurrentLanguage);
            Assert.Equal(5, Control.HitMask);
            Assert.Equal(1, done);
            // 40 frames let the closing finish, after which the fade object is inactive.
            Run(40);
            Assert.False(popup.Fade.gameObject.activeSelf);
        }

        [Fact]
        public void WelvoRiaAppSprak_StaysLockedUnpaid_APaidPurchaseUnlocksIt()
        {
            var root = new GameObject("WelvoRiaSprak");
            root.SetActive(false);
            var app = root.AddComponent<WelvoRiaAppSprak>();
            app.BgQuad = new GameObject("Bg").AddComponent<SpriteQuad>();
            app.BgQuad.renderer.material.mainTexture = new Texture2D(64, 48);
            app.TopKuliss = new GameObject("Top").AddComponent<SpriteQuad>();
            app.BottomKuliss = new GameObject("Bottom").AddComponent<SpriteQuad>();
            app.Music = root.AddComponent<AudioSource>();
            var lockObj = new GameObject("Lock");
            app.Locks = new[] { lockObj };
            var paid = new MovieInfo { Id = "car" };
            app.Movies = new[] { new MovieInfo { Id = "truck", Free = true }, paid };
            app.Store = new GameObject("Store").AddComponent<WelvoRiaStore>();
            app.Store.Skus = new[] { "welvoria_unlock_swe" };
            // The store stays inactive while the app starts, so the first check sees the app's
            // state with no store running.
            app.Store.SetActive(false);
            root.SetActive(true);
            Run(1);
            Assert.False(WelvoRiaAppSprak.IsPurchased);
            Assert.True(lockObj.activeSelf);
            Assert.True(paid.Locked);

            // Once the store is on, a purchase the billing service does not pay leaves the app
            // locked.
            app.Store.SetActive(true);
            Run(2);
            app.Store.Purchase("welvoria_unlock_swe");
            Run(2);
            Assert.False(WelvoRiaAppSprak.IsPurchased);
            Assert.True(paid.Locked);

            // With PayPurchases on, the same purchase goes through: the app counts as bought, the
            // lock object hides and the paid movie unlocks.
            GoogleIAB.PayPurchases = true;
            app.Store.Purchase("welvoria_unlock_swe");
            Run(2);
            Assert.True(WelvoRiaAppSprak.IsPurchased);
            Assert.False(lockObj.activeSelf);
            Assert.False(paid.Locked);
        }
    }
}
