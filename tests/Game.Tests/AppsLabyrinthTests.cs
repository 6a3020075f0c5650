using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZalteVio.LabyrinthGame;

namespace Game.Tests
{
    // LabGame maze (002 LabyrinthGame/): the player dragged along the dot graph collects its items in order.
    public class AppsLabyrinthTests : IDisposable
    {
        readonly Camera _cam;
        readonly DotScript _a, _b, _c;
        readonly LabyrinthPlayer _player;

        public AppsLabyrinthTests()
        {
            Engine.Reset();
            var camObj = new GameObject("Camera");
            camObj.tag = "MainCamera";
            _cam = camObj.AddComponent<Camera>();
            _cam.orthographic = true;
            _cam.orthographicSize = 384;
            camObj.transform.position = new Vector3(0, 0, -10);

            // A path bending at b: a (0,0) - b (200,0) - c (200,200).
            _a = NewDot(0, 0);
            _b = NewDot(200, 0);
            _c = NewDot(200, 200);
            _a.LinkedList.Add(_b);
            _b.LinkedList.Add(_a);
            _b.LinkedList.Add(_c);
            _c.LinkedList.Add(_b);

            var playerObj = new GameObject("Player");
            playerObj.SetActive(false);
            _player = playerObj.AddComponent<LabyrinthPlayer>();
            _player.ArowOBj = new GameObject("Arrow");
            _player.ActiveDot = _a;
            // A step of 25 a frame: more than a tenth of an edge, so the projection lets go of its start, and less
            // than the pickup reach, since the player stops a step short of a dead end.
            _player.Speed = 500;
            _player.Offset = 1;
            _player.Collect = AudioClip.Create("collect", 441, 1, 44100, false);
            _player.Init();
            playerObj.SetActive(true);
        }

        public void Dispose()
        {
            Input.SetTouches();
            Engine.Reset();
        }

        static DotScript NewDot(float x, float y)
        {
            var dot = new GameObject("Dot").AddComponent<DotScript>();
            dot.transform.position = new Vector3(x, y, 0);
            dot.WorldPosition = new Vector2(x, y);
            return dot;
        }

        Transform NewItem(float x, float y)
        {
            var item = new GameObject("Item").transform;
            item.position = new Vector3(x, y, 0);
            _player.ItemList.Add(item);
            return item;
        }

        void Touch(Vector2 world, TouchPhase phase, int frames)
        {
            Vector3 screen = _cam.WorldToScreenPoint(new Vector3(world.x, world.y, 0));
            Input.SetTouches(new Touch(0, new Vector2(screen.x, screen.y), phase));
            for (int i = 0; i < frames; i++) Engine.Step(0.05f);
        }

        [Fact]
        public void DraggingAlongTheEdges_CollectsTheItemsAndWins()
        {
            Transform first = NewItem(100, 0);
            Transform second = NewItem(200, 150);

            Touch(Vector2.zero, TouchPhase.Began, 1);
            Assert.True(_player.HoldingPlayer);
            Assert.False(_player.Animate);

            Touch(new Vector2(200, 0), TouchPhase.Moved, 150);
            Assert.InRange(_player.transform.position.x, 170f, 200.5f);
            Assert.InRange(_player.transform.position.y, -0.5f, 0.5f);
            Assert.False(first.gameObject.activeSelf);
            Assert.Equal(1, _player.ItemsCollected);
            Assert.Same(_b, _player.ActiveDot);

            // Round the corner at b and up towards c.
            Touch(new Vector2(200, 200), TouchPhase.Moved, 150);
            Assert.InRange(_player.transform.position.x, 195f, 201f);
            Assert.InRange(_player.transform.position.y, 150f, 200.5f);
            Assert.False(second.gameObject.activeSelf);

            Touch(new Vector2(200, 200), TouchPhase.Ended, 1);
            Assert.False(_player.HoldingPlayer);
            Assert.True(_player.Win);
        }

        [Fact]
        public void ATouchAwayFromThePlayer_DoesNotGrabIt()
        {
            NewItem(100, 0);
            Touch(new Vector2(200, 0), TouchPhase.Began, 1);
            Touch(new Vector2(200, 0), TouchPhase.Moved, 20);
            Assert.False(_player.HoldingPlayer);
            Assert.Equal(Vector3.zero, _player.transform.position);
        }

        [Fact]
        public void ItemsAreCollectedOnlyInListOrder()
        {
            Transform later = NewItem(150, 0);
            Transform earlier = NewItem(50, 0);
            _player.ItemList.Reverse();
            // The player stands on the second item of the list: nothing is taken while the first waits.
            _player.transform.position = new Vector3(150, 0, 0);
            Engine.Step(0.05f);
            Assert.True(later.gameObject.activeSelf);
            Assert.Equal(0, _player.ItemsCollected);

            _player.transform.position = new Vector3(50, 0, 0);
            Engine.Step(0.05f);
            Assert.False(earlier.gameObject.activeSelf);
            Assert.True(_player.AddStar);
            Assert.Equal(1, _player.ItemsCollected);
        }

        [Theory]
        // with no offset allowed a point is pulled onto the edge, and within a tenth of an end onto that end;
        // Passed is 1 at the near end, 0 at the far end
        [InlineData(5, 0, 0, 0, 1)]
        [InlineData(95, 0, 100, 0, 0)]
        [InlineData(50, 30, 50, 0, -1)]
        [InlineData(-40, 10, 0, 0, 1)]
        public void ClosestPointOnAnEdge_SnapsNearTheEnds(float px, float py, float x, float y, int passed)
        {
            int p;
            bool outside;
            Vector2 q = _player.GetClosestPoint(Vector2.zero, new Vector2(100, 0), new Vector2(px, py), 0, out p, out outside);
            Assert.Equal(new Vector2(x, y), q);
            Assert.Equal(passed, p);
            Assert.False(outside);
        }

        [Fact]
        public void ClosestPointOnAnEdge_KeepsAPointWithinTheOffset_AndPullsAFartherOneIn()
        {
            int p;
            bool outside;
            Vector2 near = _player.GetClosestPoint(Vector2.zero, new Vector2(100, 0), new Vector2(50, 5), 51, out p, out outside);
            Assert.Equal(new Vector2(50, 5), near);
            Assert.True(outside);

            Vector2 far = _player.GetClosestPoint(Vector2.zero, new Vector2(100, 0), new Vector2(50, 30), 51, out p, out outside);
            Assert.Equal(50f, far.x, 3);
            Assert.Equal(30f * 51f / 900f, far.y, 3);
            Assert.False(outside);
        }
    }
}
