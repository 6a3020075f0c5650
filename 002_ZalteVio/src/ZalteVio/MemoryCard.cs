/*
 * Builds a memory-matching board and defines the card objects placed on it. CreateBoard empties
 * the card pool, then repeatedly draws two random free grid cells and one unused card type. It
 * builds a MemoryPair from them and records both cards in CardGrid and Pairs. PointToWorld centres
 * the grid on the origin using CardSpacing, and Win holds once every pair reports GotPair. Each
 * MemoryCard keeps its own flip state, a cooldown that gates CanFlip, and a timed rotation that
 * Update plays after Flip.
 */
using Rapid;
using Rapid.Collections;
using Rapid.Sprites;
using Rapid.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace ZalteVio
{
    [System.Serializable]
    public class MemoryCardSet
    {
        public List<string> CardTypes;
    }

    [System.Serializable]
    public class MemoryBoard
    {
        public Transform BoardHandle;
        public PoolReference CardPool;
        [HideInInspector] public List<MemoryPair> Pairs;
        public Grid2<MemoryCard> CardGrid;
        public int Width;
        public int Height;

        public Vector2 CardSpacing;
        /// <summary>
        /// CreateBoard lays cards on grid indices 0 to MaxPairs * 2 - 1, so Width * Height must be
        /// at least that large.
        /// </summary>
        public int MaxPairs = 6;

        private Vector2 _cardsOffset;
        private int _pairCount;

        /// <summary>
        /// cardSet.CardTypes must hold at least MaxPairs entries, because each pair removes its
        /// type from the candidate list and no type is used twice on one board.
        /// </summary>
        public void CreateBoard(MemoryCardSet cardSet)
        {
            // Initializes the reference if it isnt
            if (!CardPool.IsInitialized)
            {
                CardPool.Initialize();
            }

            // Despawns the cards of any earlier board before new ones are spawned, so calling this
            // again rebuilds the board from scratch.
            CardPool.PoolHandle.DeSpawnAll();
            // Half the grid's extent minus half a cell, which makes cell centres symmetric about
            // the origin. Example: spacing (2, 3), Width 4 and Height 3 give (4, 4.5) - (1, 1.5) =
            // (3, 3), so PointToWorld maps (0,0) to (-3,-3) and (3,2) to (3,3).
            _cardsOffset = new Vector2(CardSpacing.x * Width * 0.5f, CardSpacing.y * Height * 0.5f) - CardSpacing * 0.5f;


            CardGrid = new Grid2<MemoryCard>(Width, Height);

            _pairCount = MaxPairs;
            Pairs = Pairs ?? new List<MemoryPair>(_pairCount);
            Pairs.Clear();

            List<int> cardTypes = new List<int>();
            for (int i = 0; i < cardSet.CardTypes.Count; ++i)
            {
                cardTypes.Add(i);
            }

            // Each loop pass removes two cells, so the even count reaches zero after exactly
            // MaxPairs pairs.
            List<Point2> remainingPoints = new List<Point2>();
            for (int i = 0; i < MaxPairs * 2; ++i)
            {
                remainingPoints.Add(CardGrid.FromIndex(i));
            }

            while (remainingPoints.Count > 0)
            {
                int pointIndex1 =  UnityEngine.Random.Range(0, remainingPoints.Count);
                Point2 p0 = remainingPoints[pointIndex1];
                remainingPoints.RemoveAt(pointIndex1);

                int pointIndex2 = UnityEngine.Random.Range(0, remainingPoints.Count);
                Point2 p1 = remainingPoints[pointIndex2];
                remainingPoints.RemoveAt(pointIndex2);

                int index = UnityEngine.Random.Range(0, cardTypes.Count);
                int cardType = cardTypes[index];
                cardTypes.RemoveAt(index);

                MemoryPair pair = new MemoryPair(cardSet.CardTypes[cardType], CardPool, PointToWorld(p0), PointToWorld(p1), BoardHandle);

                Pairs.Add(pair);

                CardGrid[p0] = pair.Card1;
                CardGrid[p1] = pair.Card2;
            }
        }

        public Vector3 IndexToPosition(int index)
        {
            return PointToWorld(CardGrid.FromIndex(index));
        }

        public Vector3 PointToWorld(Point2 p)
        {
            return (Vector2)(new Vector2(p.x * CardSpacing.x, p.y * CardSpacing.y) - _cardsOffset);
        }

        public MemoryCard GetCard(Point2 p)
        {
            return CardGrid[p.x, p.y];
        }

        public MemoryCard GetCard(int index)
        {
            return GetCard(CardGrid.FromIndex(index));
        }

        /// <summary>
        /// Returns true when Pairs is empty, since the loop then finds no unmatched pair.
        /// </summary>
        public bool Win
        {
            get
            {
                for (int i = 0; i < Pairs.Count; ++i)
                {
                    MemoryPair p = Pairs[i];
                    if (!p.GotPair)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public int CardCount
        {
            get
            {
                return MaxPairs * 2;
            }
        }
    }

    public class MemoryCard : PooledObject
    {
        /// <summary>
        /// Cooldown in seconds, counted down with RTime.Delta, before CanFlip becomes true again
        /// after a flip or reset.
        /// </summary>
        private const float TimeDelay = 0.7f;
        private const float AnimationTime = 0.3f;
        private const float AnimScale = 1.0f / AnimationTime;

        public SpriteEdit BackImage;
        public Rapid.Sprites.Sprite PairImage;

        // Logic
        [HideInInspector] public MemoryPair Pair;
        private float _flipTimer;
        private float _animTimer;
        private bool _flipped;

        public bool Flipped
        {
            get
            {
                return _flipped;
            }
        }

        public bool CanFlip
        {
            get
            {
                return _flipTimer <= 0.0f;
            }
        }

        void Update()
        {
            if (_flipTimer > 0.0f)
            {
                _flipTimer -= RTime.Delta;
            }

            if (_animTimer > 0.0f)
            {
                _animTimer -= RTime.SmoothDelta;
                // When flipping up, t rises from 0 to 1 as the timer runs down; when flipping
                // back, it falls from 1 to 0. Example: 0.15 s left while flipped gives (0.3 -
                // 0.15) * 3.33 = 0.5.
                float t = (_flipped ? AnimationTime - _animTimer : _animTimer) * AnimScale;
                transform.rotation = Quaternion.Euler(0.0f, EaseMath.SineInOut(t, 0.0f, 180.0f), 0.0f);
            }
        }

        void OnEnable()
        {
            // Reset applies the flip cooldown, so a freshly enabled card cannot be flipped for
            // TimeDelay seconds.
            Reset();

            if (BackImage.SpriteType == null)
            {
                BackImage.Initialize();
            }
        }

        public void Flip()
        {
            _flipped = !_flipped;
            _flipTimer = TimeDelay;
            _animTimer = AnimationTime;
        }

        /// <summary>
        /// Leaves _animTimer untouched, so an animation still running keeps overwriting the
        /// rotation set here until its timer runs out.
        /// </summary>
        public void Reset()
        {
            _flipped = false;
            _flipTimer = TimeDelay;
            transform.rotation = Quaternion.identity;
        }

        public void SetPair(MemoryPair p)
        {
            Pair = p;
            Reset();
            SetActive(true);
        }

        /// <summary>
        /// Checks pos against a rectangle the size of PairImage centred on Position2; the card's
        /// rotation is ignored.
        /// </summary>
        public bool Hit(Vector2 pos)
        {
            Vector2 p = PairImage.Size2 * 0.5f;

            return VMath.PointInsideRect2(pos, this.Position2 - p, this.Position2 + p);
        }
    }
}
