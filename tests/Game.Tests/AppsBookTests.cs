using System;
using System.Collections.Generic;
using System.IO;
using Rapid;
using Rapid.Input;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Unity.Localization;
using UnityEngine;
using Xunit;
using ZalteVio;
using ZalteVio.Books;
using Sprite = Rapid.Sprites.Sprite;

namespace Game.Tests
{
    using static TestScene;

    // Book app (002 ZalteVio/Books, MemoryGameBasic, PuzzleGame): the page-curl reader, the memory and
    // puzzle games, and the BookStore gate on the billing stand-in.
    public class AppsBookTests : IDisposable
    {
        const string Sku = "heroes_book_unlock_all";

        readonly string _savedResources = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
        readonly string _resources;

        public AppsBookTests()
        {
            Begin();
            GoogleIAB.Reset();
            // The shipped language file and a three-page story text, as Resources holds them.
            _resources = CardsResources("AppsBookTests", "Language");
            File.Copy(Path.Combine(AppScene.ShippedResources(), "Language", "Text.txt"), Path.Combine(_resources, "Language", "Text.txt"));
            // Three parts split by '#', matching the three StoryPages at 682; the tests read them
            // back as "Cover", "Page one" and "Page two".
            File.WriteAllText(Path.Combine(_resources, "Story", "Text.txt"), "Cover # Page one # Page two");
            AppScene.MakeLanguage();
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", _resources);
            // Built only for its effect; Dispose closes it through the static
            // InputManager.Dispose.
            new InputManager(false, -1, true);
            SpriteCameras(MakeCamera(new Vector3(512, 384, -10)));
        }

        // A Resources folder of the test's own holding the card sheet (Story/Cards.xml).
        internal static string CardsResources(string name, params string[] folders)
        {
            string resources = NewResources(name, folders);
            // Story is created here whatever folders the caller asked for, because the card sheet
            // always goes into it.
            Directory.CreateDirectory(Path.Combine(resources, "Story"));
            File.WriteAllText(Path.Combine(resources, "Story", "Cards.xml"), CardsSheet);
            return resources;
        }

        // The app-wide scene parts over the card sheet and pool, the main camera showing the sprites.
        internal static void CardsScene(string resources)
        {
            // This is set before MakeCardPool, because that loads Story/Cards through Resources.
            Environment.SetEnvironmentVariable("UNITY_STANDIN_RESOURCES", resources);
            MakeCardPool();
            AppScene.MakeSceneParts();
            SpriteCameras(Camera.main);
        }

        public void Dispose()
        {
            GoogleIAB.Reset();
            InputManager.Dispose();
            End(_savedResources);
            Directory.Delete(_resources, true);
        }

        /// <summary>
        /// The 980-unit width puts the page's left edge at -490, which the curl test checks.
        /// </summary>
        static MeshPaper NewPage(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<MeshRenderer>();
            var page = go.AddComponent<MeshPaper>();
            page.Size = new Vector2(980, 768);
            return page;
        }

        static Book NewBook()
        {
            var story = ScriptableObject.CreateInstance<Story>();
            // A root of "Story/" with the Texts entry that loads Story/Text, the story written in
            // the constructor.
            story.RootPath = "Story/";
            story.Pages = new[] { new StoryPage(), new StoryPage(), new StoryPage() };
            var font = new Font { material = new Material(Shader.Find("Diffuse")) };
            story.Texts = new[] { new StoryText { LanguageExtended = SystemLanguageExtended.English, Text = Resources.Load<TextAsset>("Story/Text"), Font = font } };

            var go = new GameObject("Book");
            // The book is built inactive; the test loads the story before switching it on.
            go.SetActive(false);
            var book = go.AddComponent<Book>();
            book.Story = story;
            book.ReadSelfAnimator = AppScene.MakeAnimator(new GameObject("ReadSelf"));
            book.ReadAutoAnimator = AppScene.MakeAnimator(new GameObject("ReadAuto"));
            var text = new GameObject("Text");
            book.TextRenderer = text.AddComponent<MeshRenderer>();
            book.Text = text.AddComponent<TextMesh>();
            book.TextShade = new GameObject("Shade").AddComponent<Scale9Quad>();
            book.SpeachSource = go.AddComponent<AudioSource>();
            book.FxSource = new GameObject("Fx").AddComponent<AudioSource>();
            book.BackgroundQuad = new GameObject("Background").AddComponent<SpriteQuad>();
            book.Background = book.BackgroundQuad.renderer;
            book.BackgroundQuad.renderer.material.mainTexture = new Texture2D(1024, 768);
            book.InnerShadow = new GameObject("Shadow").AddComponent<Scale9Quad>();
            book.PageMeshA = NewPage("PageA");
            book.PageMeshB = NewPage("PageB");
            return book;
        }

        [Fact]
        public void Book_OpensItsCover_AndTurnsAPageForwardAndBack()
        {
            Book book = NewBook();
            // The story is loaded before activation, so the book shows the cover text as soon as
            // it wakes.
            book.Story.Load();
            book.SetActive(true);
            Assert.Equal("Cover", book.Text.text);
            // The page meshes are planes of (10 + 1) x (10 + 1) vertices.
            Assert.Equal(121, book.PageMeshA.GetComponent<MeshFilter>().mesh.vertices.Length);

            // The readself click shows page one after 40 frames.
            book.OnClick(new AppScene.Clickable("readself"), default(WorldPointer));
            Run(40);
            Assert.Equal("Page one", book.Text.text);

            // Left turns forward, from page one to page two; Right at 727 turns back.
            Assert.True(book.TurnPage(TurnDirection.Left));
            Run(20);
            Assert.Equal("Page two", book.Text.text);
            // The last page turns no further.
            Assert.False(book.TurnPage(TurnDirection.Left));

            Assert.True(book.TurnPage(TurnDirection.Right));
            Run(20);
            Assert.Equal("Page one", book.Text.text);
        }

        [Fact]
        public void MeshPaper_CurlsOnlyTheTurningHalf()
        {
            MeshPaper page = NewPage("Page");
            // With both curves linear from (0, 0) to (1, 1), each curve gives back the turn amount
            // it is fed.
            page.SquishCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            page.SquishScaleCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            page.UpdateTurnAmount(0.5f);
            Vector3[] v = page.GetComponent<MeshFilter>().mesh.vertices;
            // Bottom row, left edge stays flat at -width / 2; the right half is lifted off the page.
            Assert.Equal(-490f, v[0].x, 3);
            Assert.Equal(0f, v[0].z, 3);
            // Index 10 is the last of the 11 vertices in the bottom row, the page's right edge.
            Assert.NotEqual(0f, v[10].z);
        }

        /// <summary>
        /// Two frames, car and truck, each half of the texture's width, the 256 x 128 texture set
        /// in MakeCardPool. Their names match the memory game's CardTypes.
        /// </summary>
        public const string CardsSheet =
            "<SpriteSheet><Frames><Frame Id=\"car\" Flags=\"None\" Uvs=\"0 0 0.5 1\" Offset=\"-1 -1 1 1\"/><Frame Id=\"truck\" Flags=\"None\" Uvs=\"0.5 0 0.5 1\" Offset=\"-1 -1 1 1\"/></Frames>"
            + "<Sprites><Sprite Name=\"car\"/><Sprite Name=\"truck\"/></Sprites></SpriteSheet>";

        // The card sprites and the memory cards' pool "Card", from a sprite sheet at Story/Cards.
        public static void MakeCardPool()
        {
            // New databases and pools replace any left from before; SpriteDatabase.Current must
            // already exist, since the atlas is loaded into it.
            ResourceDatabase.Current = new ResourceDatabase();
            PoolCollector.Current = new PoolCollector();
            var atlas = ScriptableObject.CreateInstance<SpriteAtlasAsset>();
            atlas.name = "Cards";
            atlas.DefinitionFile = Resources.Load<TextAsset>("Story/Cards");
            atlas.MainTexture = new Texture2D(256, 128);
            atlas.Materials = new[] { new Material(Shader.Find("Diffuse")) };
            SpriteDatabase.Current.LoadAtlas(atlas);
            var prefab = new GameObject("Card");
            var back = new GameObject("Back");
            back.transform.parent = prefab.transform;
            var image = new GameObject("Image");
            image.transform.parent = prefab.transform;
            prefab.SetActive(false);
            // MemoryCard holds the Back child's SpriteEdit as its back and the Image child's
            // Sprite as its picture.
            var card = prefab.AddComponent<MemoryCard>();
            card.BackImage = back.AddComponent<SpriteEdit>();
            card.PairImage = image.AddComponent<Sprite>();
            // Woken once, as a prefab saved from a scene has been.
            prefab.SetActive(true);
            prefab.SetActive(false);
            PoolCollector.Current.Add(new Pool(prefab, 0, 4, false, false, false, "Generic", false, false), null);
        }

        // A memory board of two pairs; the cards come from a pool as in the book app's scene.
        static MemoryGameBasic NewMemory()
        {
            MakeCardPool();
            var go = new GameObject("Memory");
            go.SetActive(false);
            var memory = go.AddComponent<MemoryGameBasic>();
            memory.Board.CardPool.Id = "Card";
            memory.Board.BoardHandle = go.transform;
            memory.Board.CardSpacing = new Vector2(200, 200);
            memory.CardSet.CardTypes = new List<string> { "car", "truck" };
            memory.Items = new GameObject("Items");
            memory.SpriteAtlases = new string[0];
            // Two pairs on a 4 x 1 board.
            memory.Board.MaxPairs = 2;
            memory.Board.Width = 4;
            memory.Board.Height = 1;
            go.SetActive(true);
            // Board.Pairs is read only after this, once the game has filled it.
            memory.SetActive(true);
            foreach (MemoryPair pair in memory.Board.Pairs)
                pair.Card1.PairImage.Size2 = pair.Card2.PairImage.Size2 = new Vector2(100, 100);
            return memory;
        }

        static void Tap(MemoryGameBasic memory, MemoryCard card)
        {
            var pointer = new InputPointer();
            // The world position goes to the screen through the main camera, so the card is hit
            // wherever the board put it.
            Vector3 screen = Camera.main.WorldToScreenPoint(card.transform.position);
            pointer.Assign(screen);
            memory.AssignPointer(pointer);
            Run(1);
            pointer.State = ActionState.Start;
            Run(1);
        }

        [Fact]
        public void Memory_MatchesAPair_AndTurnsAMissBack()
        {
            MemoryGameBasic memory = NewMemory();
            // Fifteen frames pass before the first tap, and again between taps.
            Run(15);
            MemoryPair first = memory.Board.Pairs[0], second = memory.Board.Pairs[1];

            // A miss: both cards turn back after a second.
            Tap(memory, first.Card1);
            Assert.True(first.Card1.Flipped);
            Run(15);
            Tap(memory, second.Card1);
            Assert.True(second.Card1.Flipped);
            // While two unmatched cards are face up, no further card can be flipped.
            Assert.False(memory.CanFlipCard);
            Run(25);
            Assert.False(first.Card1.Flipped);
            Assert.False(second.Card1.Flipped);

            // A match stays face up.
            Run(15);
            Tap(memory, first.Card1);
            Run(15);
            // Card1 and Card2 of the same pair make a match.
            Tap(memory, first.Card2);
            Assert.True(first.GotPair);
            Assert.True(memory.CanFlipCard);
            Run(25);
            Assert.True(first.GotPair);
            // Only one of the two pairs is matched, so the board is not won.
            Assert.False(memory.Board.Win);
        }

        static PuzzleGame NewPuzzle()
        {
            var go = new GameObject("Puzzle");
            go.SetActive(false);
            var puzzle = go.AddComponent<PuzzleGame>();
            puzzle.BackgroundQuad = new GameObject("Background").AddComponent<SpriteQuad>();
            puzzle.PieceHolders = new SpriteQuad[2];
            puzzle.Pieces = new SpriteQuad[2];
            for (int i = 0; i < 2; i++)
            {
                var holder = new GameObject("Holder" + i);
                // Each holder hangs under its own slot at (200 + 200i, 100), sitting at local
                // zero, so a local position of zero means the piece is back in its slot.
                holder.transform.parent = new GameObject("Slot" + i) { transform = { position = new Vector3(200 + 200 * i, 100, 0) } }.transform;
                puzzle.PieceHolders[i] = holder.AddComponent<SpriteQuad>();
                puzzle.Pieces[i] = new GameObject("Piece" + i).AddComponent<SpriteQuad>();
            }
            puzzle.Levels = new PuzzleLevel[3];
            for (int l = 0; l < 3; l++)
            {
                var spots = new GameObject("Spots" + l).transform;
                for (int i = 0; i < 2; i++)
                {
                    var spot = new GameObject("Spot" + i).transform;
                    spot.parent = spots;
                    // Every level puts its two spots at (300, 500) and (600, 500).
                    spot.position = new Vector3(300 + 300 * i, 500, 0);
                }
                puzzle.Levels[l] = new PuzzleLevel { Background = "bg", Pieces = new[] { "a", "b" }, PiecePositions = spots };
            }
            go.SetActive(true);
            puzzle.SetActive(true);
            return puzzle;
        }

        static void Drag(PuzzleGame puzzle, SpriteQuad holder, Vector2 to)
        {
            var pointer = new InputPointer();
            // The drag starts on the holder's screen point, and the puzzle must accept the pointer
            // there.
            pointer.Assign(Camera.main.WorldToScreenPoint(holder.transform.position));
            Assert.True(puzzle.AssignPointer(pointer));
            // One frame at the target, then a release frame.
            pointer.ScreenPosition = Camera.main.WorldToScreenPoint(to);
            Run(1);
            pointer.State = ActionState.Start;
            Run(1);
        }

        [Fact]
        public void Puzzle_AcceptsAPieceOnlyAtItsOwnSpot()
        {
            PuzzleGame puzzle = NewPuzzle();
            Run(1);
            SpriteQuad holder = puzzle.PieceHolders[1];
            var texture = new Texture2D(4, 4);
            // A texture of the test's own, so it can check that the placed outline shows this same
            // texture.
            holder.renderer.material.mainTexture = texture;

            // Dropped on the other piece's outline: back to its slot.
            Drag(puzzle, holder, puzzle.Pieces[0].transform.position);
            Assert.True(holder.Active);
            Assert.Equal(Vector3.zero, holder.transform.localPosition);

            // Dropped near its own outline: placed, and the outline shows the piece.
            Drag(puzzle, holder, puzzle.Pieces[1].transform.position + new Vector3(30, 30, 0));
            Assert.False(holder.Active);
            Assert.Same(texture, puzzle.Pieces[1].renderer.material.mainTexture);
            // Only the piece that was dropped disappears; the other holder stays in play.
            Assert.True(puzzle.PieceHolders[0].Active);
        }

        [Fact]
        public void Puzzle_APlacedPieceIsNotPickedUpAgain_SoTheLevelWaitsForTheOthers()
        {
            PuzzleGame puzzle = NewPuzzle();
            Run(1);
            SpriteQuad holder = puzzle.PieceHolders[1];
            Drag(puzzle, holder, puzzle.Pieces[1].transform.position);
            Assert.False(holder.Active);

            // Dragging from where the placed piece lies solves nothing more: the level is not won,
            // so no next level shows the pieces again.
            Drag(puzzle, holder, puzzle.Pieces[1].transform.position);
            Run(70);
            Assert.False(holder.Active);
        }

        // The book app's menu with its store, parental lock and popups.
        BookApp NewApp()
        {
            // The store needs a network: the test plays one on any machine.
            Application.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // The same shared scene parts and parent lock as the board-game hub.
            AppScene.MakeSceneParts();
            AppScene.MakeParentLock();
            var root = new GameObject("BookApp");
            root.SetActive(false);
            var app = root.AddComponent<BookApp>();
            var storeGo = new GameObject("Store");
            storeGo.SetActive(false);
            app.Store = storeGo.AddComponent<BookStore>();
            app.Store.Skus = new[] { Sku };
            app.PurchaseText = new GameObject("Price").AddComponent<TextMesh>();
            app.PurchaseButton = new GameObject("Purchase");
            app.Locks = new[] { new GameObject("Lock") };
            app.InnerShadow = new GameObject("Shadow").AddComponent<Scale9Quad>();
            app.MainOptions = new GameObject("Options").AddComponent<ScrollList>();
            app.MainAnimator = AppScene.MakeAnimator(new GameObject("Main"));
            app.LogoAnimator = AppScene.MakeAnimator(new GameObject("Logo"));
            app.Fader = AppScene.MakeFade(root);
            // Switched on only after every field is set, then four frames to settle.
            root.SetActive(true);
            Run(4);
            return app;
        }

        void Click(BookApp app, string name)
        {
            app.OnClick(new AppScene.Clickable(name), default(WorldPointer));
        }

        void PassParentLock()
        {
            AppScene.EnterCode(ParentLockedPopup.Instance, AppScene.ShownDigits(ParentLockedPopup.Instance));
        }

        [Fact]
        public void Stories_StayLockedUntilAPaidPurchase()
        {
            BookApp app = NewApp();
            // The store is switched on and given two frames before the first check.
            app.Store.SetActive(true);
            Run(2);
            Assert.False(BookApp.IsPurchased);
            Assert.True(app.Locks[0].activeSelf);

            Click(app, "car2");
            // The text is compared with the localized string, which needs the language loaded in
            // the constructor.
            Assert.Equal(LanguageDatabase.GetText("LockedItemsNeedsPurchase"), PopupDialog.ErrorInstance.Text.text);

            Click(app, "purchase");
            PassParentLock();
            Run(4);
            // Payment is off, so this purchase leaves the stories locked.
            Assert.False(BookApp.IsPurchased);
            Assert.True(app.Locks[0].activeSelf);

            GoogleIAB.PayPurchases = true;
            Run(4);
            Click(app, "purchase");
            PassParentLock();
            Run(4);
            Assert.True(BookApp.IsPurchased);
            Assert.False(app.Locks[0].activeSelf);
            // Once paid, the purchase button is hidden as well as the lock.
            Assert.False(app.PurchaseButton.activeSelf);
        }

        [Fact]
        public void ReactivateButton_RestoresWhatTheStoreOwns()
        {
            BookApp app = NewApp();
            GoogleIAB.PayPurchases = true;
            // Owned by the store but not yet known to the app, so only the restore can set
            // IsPurchased.
            GoogleIAB.purchaseProduct(Sku);
            GoogleIAB.PayPurchases = false;
            Run(2);
            Assert.False(BookApp.IsPurchased);

            Click(app, "reactivate");
            PassParentLock();
            Run(6);
            Assert.True(BookApp.IsPurchased);
        }
    }
}
