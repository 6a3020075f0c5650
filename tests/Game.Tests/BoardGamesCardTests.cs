/*
 * Drives FireGame.Game and NewFlyGame.Game through dice rolls, card deals and turn changes,
 * stepping the engine between calls and asserting square indices, card text and turn flags.
 * NewFire and NewFly fill each race's own fields, then hand the game to Lay, which sets the fields
 * both races share and activates the object last, so the game wakes with everything assigned. The
 * card tests follow one order: place player 1, report a roll, wait for the card panel, pick a
 * card, then wait for the pawn to reach the square named by the card text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The card races FireGame.Game and NewFlyGame.Game; green squares deal lucky cards, red unlucky ones.
	[Collection("Engine")]
	public class BoardGamesCardTests : BoardGameScene
	{
		FireGame.Game NewFire()
		{
			FireGame.Game game = Furnished<FireGame.Sounds, FireGame.Game>();
			game.mainScript = Add<FireGame.MainScreenAndPlayerSelect>("Menu");
			game.TrophieAssets = Many(2, i => Text("trophy" + i));
			game.CardAssets = Many(6, i => Text("card" + i));
			game.trophies = new Texture[2];
			return Lay(game);
		}

		NewFlyGame.Game NewFly()
		{
			NewFlyGame.Game game = Furnished<NewFlyGame.Sounds, NewFlyGame.Game>();
			game.mainCam = Cam;
			game.mainScript = Add<NewFlyGame.MainScreenAndPlayerSelect>("Menu");
			game.CardsAsset = Many(6, i => Text("card" + i));
			game.trophies = Many(2, i => Text("trophy" + i));
			return Lay(game);
		}

		// The board both races lay out alike (squares, dice faces, card slots, dice collider, players), then awake.
		static T Lay<T>(T race)
		{
			// Through dynamic, one method can set same-named fields on two unrelated game types. A
			// missing or misspelled field fails only at run time, with a binder exception.
			dynamic game = race;
			// 52 squares laid in a row along x, one unit apart.
			game.placeTrans = Many(52, i => Spot("square" + i, i, 0));
			game.diceTex = Many<Texture>(6, i => new Texture2D(2, 2));
			game.moveTypeOfCard = new bool[3];
			game.randomCards = new Texture[3];
			game.cols = new Collider[] { new GameObject("Dice").AddComponent<BoxCollider>() };
			game.player1.AddComponent<MeshRenderer>();
			game.player2.AddComponent<MeshRenderer>();
			// Activation comes last, so every field above is set before the game wakes.
			game.gameObject.SetActive(true);
			return race;
		}

		/// <summary>
		/// Reads the first run of digits in the card text, so "&lt;b&gt;+3" gives 3; the caller
		/// checks the sign. With no digit in the text, int.Parse gets an empty string and throws.
		/// </summary>
		static int Steps(TextMesh text) { return int.Parse(Regex.Match(text.text, "[0-9]+").Value); }

		// Lands on the card square, waits for the deal and picks the first move card.
		static int DrawMoveCard(Func<bool> dealt, bool[] moveTypes, Action<int> pick, TextMesh text)
		{
			RunUntil(dealt, 6f);
			Run(1.5f);
			// The +1 matches the turn-card test, where clearing moveTypeOfCard[0] makes card 1 the
			// turn card; flags {false, true, false} pick card 2. With no move card, IndexOf gives
			// -1 and card 0 is passed.
			int card = Array.IndexOf(moveTypes, true) + 1;
			pick(card);
			Run(1.2f);
			return Steps(text);
		}

		[Theory]
		[InlineData(3, 2, true)]   // 5 green: forward
		[InlineData(9, 2, false)]  // 11 red: back
		public void FireGame_ACardSquareDealsAMoveCardThatIsFollowed(int from, int roll, bool lucky)
		{
			var game = NewFire();
			game.player1place = game.places[from];

			game.DiceRollCompleteEvent(roll);
			int steps = DrawMoveCard(() => game.CardParent.activeSelf, game.moveTypeOfCard, game.Action_card, game.text);

			Assert.StartsWith(lucky ? "<b>+" : "<b>-", game.text.text);
			Assert.InRange(steps, 1, 5);
			// Worked: from 3 with a roll of 2 and a lucky 3, the target is 8; from 9 with a roll
			// of 2 and an unlucky 4, it is 7.
			int target = from + roll + (lucky ? steps : -steps);
			RunUntil(() => game.player1place.index == target, 12f);
			// The card panel must also close within a second of the pawn's arrival.
			RunUntil(() => !game.CardParent.activeSelf, 1f);
		}

		[Theory]
		[InlineData(3, true, 1, false)]   // lucky: an extra turn, used at once
		[InlineData(9, false, 2, true)]   // unlucky: player 1 will sit out
		public void FireGame_ATurnCardSetsTheTurnFlag(int from, bool lucky, int turnAfter, bool skip1)
		{
			var game = NewFire();
			game.player1place = game.places[from];

			game.DiceRollCompleteEvent(2);
			RunUntil(() => game.CardParent.activeSelf, 6f);
			Run(1.5f);
			// With the first move flag cleared, card 1 becomes a turn card instead of a move card.
			game.moveTypeOfCard[0] = false;
			game.Action_card(1);
			RunUntil(() => !game.CardParent.activeSelf, 10f);

			Assert.Equal(from + 2, game.player1place.index);
			// For a lucky card the turn is back with player 1 and extraTurn already reads false;
			// for an unlucky card it has passed to 2 and skipTurn1 is set.
			Assert.Equal(turnAfter, game.turn);
			Assert.False(game.extraTurn);
			Assert.Equal(skip1, game.skipTurn1);
			Assert.Equal(lucky ? game.goodCardBack : game.badCardBack, game.Card1Mat.mainTexture);
		}

		[Fact]
		public void FireGame_EachDiceRollDrawsItsOwnFace()
		{
			var game = NewFire();
			// The fixed seed keeps the eight faces repeatable; the test only needs more than one
			// distinct face.
			UnityEngine.Random.seed = 7;
			List<int> faces = new List<int>();
			for (int i = 0; i < 8; i++)
			{
				game.Action_Dice();
				Run(0.2f);
				faces.Add(game.diceNum);
				// Each roll is stopped before the next one starts.
				game.stopEverything();
			}
			Assert.True(faces.Distinct().Count() > 1, string.Join(",", faces));

			game.player1place = game.places[0];
			game.turn = 1;
			game.Action_Dice();
			Run(0.2f);
			// The pawn is expected on square diceNum + 1 from square 0, so diceNum counts from
			// zero. Example: diceNum 2 expects square 3 within 1 + 3 × 0.56 + 0.3 = 2.98 s.
			int face = game.diceNum + 1;
			RunUntil(() => game.player1place.index == face, 1f + face * 0.56f + 0.3f);
		}

		[Theory]
		[InlineData(3, 2, true)]    // 5 green
		[InlineData(27, 2, false)]  // 29 red
		public void NewFlyGame_ACardSquareDealsAMoveCardThatIsFollowed(int from, int roll, bool lucky)
		{
			var game = NewFly();
			game.player1place = game.places[from];

			game.DiceRollCompleteEvent(roll);
			int steps = DrawMoveCard(() => game.CardParent.activeSelf, game.moveTypeOfCard, game.Action_card, game.text);

			Assert.StartsWith(lucky ? "<b>+" : "<b>-", game.text.text);
			int target = from + roll + (lucky ? steps : -steps);
			RunUntil(() => game.player1place.index == target, 12f);
		}

		[Fact]
		public void NewFlyGame_AnOvershootingRollStopsOnTheLastSquareAndWins()
		{
			var game = NewFly();
			game.player1place = game.places[49];

			// From 49, a roll of 6 would reach 55, past the last of the 52 squares.
			game.DiceRollCompleteEvent(6);
			Run(1f + 6 * 0.56f);

			Assert.Equal(51, game.player1place.index);
			// The test takes a disabled back-button collider as the sign of the win.
			Assert.False(game.backButtonCol.enabled);
		}

		[Theory]
		[InlineData(1, false, false, 2)]
		[InlineData(2, true, false, 2)]   // player 1 sits out
		[InlineData(1, false, true, 1)]   // player 2 sits out
		[InlineData(2, true, true, 1)]    // both flagged: play alternates
		public void NewFlyGame_SkipFlagsPassTheTurnOn(int from, bool skip1, bool skip2, int expected)
		{
			var game = NewFly();
			game.turn = from;
			game.skipTurn1 = skip1;
			game.skipTurn2 = skip2;

			// Worked: from 2, a flagged player 1 leaves the turn at 2; from 1, a flagged player 2
			// returns it to 1. From 2 with both flagged it goes to 1, as if no flag were set.
			game.setTurn();

			Assert.Equal(expected, game.turn);
		}
	}
}
