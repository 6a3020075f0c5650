/*
 * Drives the police board game through whole turns by stepping frames in fixed 0.05 s slices, and
 * checks its parts one at a time. The constructor builds a disabled board with 51 square
 * transforms at x = 0..50 and every scene reference the game reads, so each test that plays a
 * match starts it by enabling the component and waiting out the opening. Other tests call the
 * game's methods directly: DiceRollCompleteEvent to skip the dice animation, setTurn on hand-set
 * card flags, and setRandoms to deal cards. Seeds on UnityEngine.Random fix which roll, wheel
 * result or card comes up.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using ZalteVio.Police;
using PoliceGame = ZalteVio.Police.Game;
using PoliceSounds = ZalteVio.Police.Sounds;

namespace Game.Tests
{
    // Police board game (002 ZalteVio.Police): Game's dice, square chain, wheel and cards, run on the
    // engine stand-in's frames.
    public class AppsPoliceBoardTests : IDisposable
    {
        /// <summary>
        /// The board under test, rebuilt by the constructor for every test, since xUnit makes a new
        /// instance of the class for each one.
        /// </summary>
        readonly PoliceGame _game;
        /// <summary>
        /// One texture per card kind; setRandoms must place these very instances into randomCards,
        /// which the deal test checks by reference.
        /// </summary>
        readonly Texture _forward = new Texture2D(1, 1), _extra = new Texture2D(1, 1), _back = new Texture2D(1, 1), _skip = new Texture2D(1, 1);

        public AppsPoliceBoardTests()
        {
            // Starts every test from an empty scene; the next step then empties Animation2D's
            // private static lists by reflection, so no tween controller destroyed by this reset
            // is handed out again. A renamed field makes GetField return null and the constructor
            // throw.
            Engine.Reset();
            // Engine.Reset destroys the hidden pooled tween controllers a real run keeps for its whole life.
            foreach (string field in new[] { "pool", "activeAnimationsTweens" })
                ((System.Collections.Generic.List<PRIDALIN.TweenController>)typeof(PRIDALIN.Animation2D).GetField(field,
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            // Tagged MainCamera so a lookup through Camera.main finds it.
            var cam = new GameObject("Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>().orthographic = true;

            var sounds = new GameObject("Sounds").AddComponent<PoliceSounds>();
            sounds.source = sounds.gameObject.AddComponent<AudioSource>();
            sounds.wheelSource = new GameObject("Wheel").AddComponent<AudioSource>();
            // One 0.1 s mono clip (4410 samples at 44100 Hz) is shared by all five sound slots.
            sounds.click = sounds.indicator = sounds.dice = sounds.firework = sounds.clap = AudioClip.Create("clip", 4410, 1, 44100, false);

            // Built inactive so the scene's references are in place before Awake and OnEnable run.
            var board = new GameObject("Board");
            board.SetActive(false);
            _game = board.AddComponent<PoliceGame>();
            // Square 0 is the start and square 50 the end; square i sits at x = i, so a token's x
            // shows the square it stands on.
            _game.placeTrans = new Transform[51];
            for (int i = 0; i < 51; i++)
            {
                _game.placeTrans[i] = new GameObject("Square" + i).transform;
                _game.placeTrans[i].position = new Vector3(i, 0, 0);
            }
            _game.diceMat = NewMaterial();
            _game.diceBackMat = NewMaterial();
            _game.diceTex = new Texture[6];
            _game.turnIndMat = NewMaterial();
            _game.turnIndBackMat = NewMaterial();
            _game.wheelMat = NewMaterial();
            _game.wheelBackMat = NewMaterial();
            _game.arrowMat = NewMaterial();
            _game.trophy = NewMaterial();
            _game.trophies = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) };
            _game.player1 = new GameObject("Player1");
            _game.player1.AddComponent<MeshRenderer>();
            _game.player2 = new GameObject("Player2");
            _game.player2.AddComponent<MeshRenderer>();
            _game.turnInd = new GameObject("TurnIndicator");
            _game.turnIndTrans = _game.turnInd.transform;
            _game.CardParent = new GameObject("Cards");
            _game.wheelparent = new GameObject("WheelParent").transform;
            _game.wheelTrans = new GameObject("Wheel").transform;
            _game.wheelTrans.parent = _game.wheelparent;
            _game.textObj = new GameObject("Text");
            _game.backButtonCol = new GameObject("Back").AddComponent<BoxCollider>();
            _game.cols = new Collider[] { new GameObject("Dice").AddComponent<BoxCollider>() };
            _game.winScreen = new GameObject("WinScreen").transform;
            _game.fireWork = new GameObject("Firework");
            _game.enter = _game.ease = new PRIDALIN.PRIDALINAnimationCurve(AnimationCurve.EaseInOut(0, 0, 1, 1));
            // Three card slots: setRandoms writes one kind flag and one texture into each.
            _game.moveTypeOfCard = new bool[3];
            _game.randomCards = new Texture[3];
            _game.goodCardGoForward = _forward;
            _game.goodCardExtraTurn = _extra;
            _game.badCardGoBack = _back;
            _game.badCardSkipTurn = _skip;
            _game.mode = PoliceGame.MODE.twoPlayer;
            // Disabled before activation: activating runs Awake and builds places, which the chain
            // test reads without ever enabling, while the match itself waits until a test sets
            // enabled to true.
            _game.enabled = false;
            board.SetActive(true);
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        static Material NewMaterial()
        {
            return new Material(Shader.Find("Diffuse"));
        }

        void RunSeconds(float seconds)
        {
            // Steps in fixed 0.05 s frames until the time is covered; 4 s is about 80 frames, and
            // the float sum can add one more.
            for (float t = 0; t < seconds; t += 0.05f) Engine.Step(0.05f);
        }

        [Fact]
        public void DiceRollMovesTheTokenAlongTheSquares_ThenPassesTheTurn()
        {
            // Seed 7 gives a roll that does not end on square 5, a wheel square that would move
            // the token again; the NotEqual check below guards that.
            UnityEngine.Random.seed = 7;
            _game.enabled = true;
            // Waits out the match's opening, after which the dice colliders take touches again.
            RunSeconds(4f);
            Assert.All(_game.cols, c => Assert.True(c.enabled));

            // The touch starts the roll and switches the dice colliders off for it.
            _game.Action_Dice_TouchDown();
            Assert.All(_game.cols, c => Assert.False(c.enabled));
            // 16 dice faces, a second's pause, then one square each 0.56 s.
            RunSeconds(10f);
            // diceNum counts from zero: diceNum 2 means three squares walked, ending on index 3.
            int steps = _game.diceNum + 1;
            Assert.NotEqual(5, steps);

            Assert.Equal(steps, _game.player1place.index);
            Assert.Equal(0, _game.player2place.index);
            // Player 1's token stands offset by -0.06 in x from its square's position.
            Assert.Equal(_game.places[steps].pos + new Vector3(-0.06f, 0f, 0f), _game.player1Trans.position);
            // A plain roll with no card or wheel passes play to player 2.
            Assert.Equal(2, _game.turn);
        }

        [Fact]
        public void SquareChain_LinksStartToEnd_WithTheWheelSquares()
        {
            Assert.Equal(51, _game.places.Length);
            PoliceGame.place p = _game.places[0];
            // Walks the next links from the start, checking that each back link returns to the
            // previous square and that indices run 1..50.
            for (int i = 1; i <= 50; i++)
            {
                Assert.Same(p, p.nextPlace.prevPlace);
                p = p.nextPlace;
                Assert.Equal(i, p.index);
            }
            Assert.Equal(PoliceGame.place.TYPE.end, p.type);
            // The wheel squares are fixed by index, not by placeTrans, whose transforms differ
            // only in position.
            Assert.Equal(new[] { 5, 9, 14, 19, 24, 29, 32, 37, 43, 47 },
                _game.places.Where(s => s.type == PoliceGame.place.TYPE.wheel).Select(s => s.index));
        }

        [Fact]
        public void LandingOnAWheelSquare_SpinsAndMovesAgainBeforeTheTurnPasses()
        {
            // Seed 1 decides where the wheel stops.
            UnityEngine.Random.seed = 1;
            _game.enabled = true;
            RunSeconds(4f);

            // Moves player 1 five squares as if the dice had shown five, skipping the dice
            // animation.
            _game.DiceRollCompleteEvent(5);
            // A second's pause, then five steps of under 0.6 s each.
            RunSeconds(1f + 5 * 0.6f);
            Assert.Equal(5, _game.player1place.index);
            Assert.True(_game.wheelparent.gameObject.activeSelf);
            // The turn stays with player 1 while the wheel is up.
            Assert.Equal(1, _game.turn);

            // Spin (about 3.3 s), fade out, then at most three steps.
            RunSeconds(12f);
            // The wheel moves the token up to three squares either way from 5, so it ends on 2..8
            // but not back on 5.
            Assert.InRange(_game.player1place.index, 2, 8);
            Assert.NotEqual(5, _game.player1place.index);
            Assert.False(_game.wheelparent.gameObject.activeSelf);
            Assert.Equal(2, _game.turn);
        }

        [Fact]
        public void LeavingWhileTheWheelSpins_MovesNoTokenInTheNextMatch()
        {
            UnityEngine.Random.seed = 3;
            _game.enabled = true;
            RunSeconds(4f);
            _game.DiceRollCompleteEvent(5);
            // Five steps, the wheel's fade-in and a second's pause, then the wheel spins.
            RunSeconds(1f + 5 * 0.6f + 2.5f);
            // stopEverything ends the match in the middle of the spin; disabling and then enabling
            // starts a fresh match.
            _game.stopEverything();
            _game.enabled = false;

            // The next match: nobody rolls, so the wheel stays still and both tokens stay on the
            // start square.
            Vector3 wheel = _game.wheelTrans.localEulerAngles;
            // Had the spin's pending steps outlived stopEverything, the wheel angle would change
            // or a token would leave square 0 during these 12 s.
            _game.enabled = true;
            RunSeconds(12f);
            Assert.Equal(wheel, _game.wheelTrans.localEulerAngles);
            Assert.Equal(0, _game.player1place.index);
            Assert.Equal(0, _game.player2place.index);
        }

        [Fact]
        public void ReachingTheLastSquare_StopsTheWalkAndShowsTheWinnersTrophy()
        {
            // With player 1 green, a win by player 1 shows trophies[0].
            _game.player1isGrreen = true;
            _game.enabled = true;
            RunSeconds(4f);
            // Three squares from the end: a roll of 6 would reach 53, so the walk has to stop on
            // 50.
            _game.player1place = _game.places[47];

            _game.DiceRollCompleteEvent(6);
            RunSeconds(1f + 6 * 0.6f);
            Assert.Equal(50, _game.player1place.index);
            Assert.Same(_game.trophies[0], _game.trophy.mainTexture);
            // The back button is switched off once the win is shown.
            Assert.False(_game.backButtonCol.enabled);
        }

        [Theory]
        // an extra-turn card keeps the mover
        [InlineData(true, false, false, 1, 1)]
        // a skip card on the next player hands the turn straight back
        [InlineData(false, false, true, 1, 1)]
        [InlineData(false, true, false, 2, 2)]
        [InlineData(false, false, false, 1, 2)]
        public void CardEffects_DecideWhoMovesNext(bool extraTurn, bool skip1, bool skip2, int mover, int next)
        {
            // Flags are set by hand and setTurn runs alone, with no match going. Rows: an extra
            // turn keeps player 1; player 2 skipping hands the turn back to 1; player 1 skipping
            // keeps it with 2; no flag passes 1 to 2.
            _game.turn = mover;
            _game.extraTurn = extraTurn;
            _game.skipTurn1 = skip1;
            _game.skipTurn2 = skip2;

            _game.setTurn();

            Assert.Equal(next, _game.turn);
            // setTurn clears the flag it acted on, so a card counts for one turn only.
            Assert.False(_game.extraTurn || _game.skipTurn1 || _game.skipTurn2);
        }

        [Fact]
        public void BothPlayersSkipping_PassesTheTurnAndKeepsBothFlags()
        {
            _game.turn = 1;
            _game.skipTurn1 = _game.skipTurn2 = true;
            _game.setTurn();
            Assert.Equal(2, _game.turn);
            // When both are skipping, the turn passes as normal and neither flag is used up.
            Assert.True(_game.skipTurn1 && _game.skipTurn2);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DealtCards_AreMovesExceptAtMostOneSpecialCard(bool good)
        {
            // Good deals pair forward moves with the extra-turn card; bad deals pair backward
            // moves with the skip card.
            Texture move = good ? _forward : _back, special = good ? _extra : _skip;
            bool sawSpecial = false;
            // Forty seeds give forty deals; at least one of them must hold a special card, so the
            // special branch is exercised as well.
            for (int seed = 0; seed < 40; seed++)
            {
                UnityEngine.Random.seed = seed;
                _game.setRandoms(good);
                int specials = 0;
                for (int i = 0; i < 3; i++)
                {
                    // A true flag marks a move card, whose texture must be the move texture
                    // instance itself.
                    if (_game.moveTypeOfCard[i]) Assert.Same(move, _game.randomCards[i]);
                    else
                    {
                        Assert.Same(special, _game.randomCards[i]);
                        specials++;
                    }
                }
                // A deal of three holds no more than one special card.
                Assert.InRange(specials, 0, 1);
                sawSpecial |= specials == 1;
            }
            Assert.True(sawSpecial);
        }
    }
}
