/*
 * Plays keyframe animations from an EaseAnimationCollection2 on the object's transform, easing
 * position, rotation and scale by a 0-to-1 percentage. Awake initializes the animations and
 * records the start position. It then either plays the default animation or only selects it and
 * disables itself. Each Update hands a scaled delta to Step, which waits out the delay and turns
 * running time into a percentage, flipped when reversed. Step then either calls Animate or calls
 * ReachedEnd to loop, chain to Next or stop. enabled doubles as the playing flag, and Play resets
 * the timing state before enabling.
 */
using System;
using Object = UnityEngine.Object;

using UnityEngine;
using Rapid.Unity.Behaviours;

namespace Rapid.Unity {
    /// <summary>
    /// Keyframe animator, that does easing between certain keyframes.
    /// </summary>
    [AddComponentMenu("Rapid/Animation/Ease animator 2D")]
    public class EaseAnimator2 : ComponentExtended, IEaseAnimator {
        /// <summary>
        /// Static, so it switches every EaseAnimator2 between real time and the smoothed game delta
        /// at once.
        /// </summary>
        public static bool UseRealTime = false;

        protected EaseAnimation2 _currentAnimation = null;

        [SerializeField]
        protected int _defaultAnimation = 0;
        [SerializeField]
        protected bool _autoPlay = true;
        [SerializeField]
        protected float _delay = 0f;
        protected float _delayTimer = 0f;
        protected double _lastRealTime = 0;
        
        protected float _runningTime = 0f;
        protected float _percentage = 0f;

        [SerializeField]
        protected float _speedScale = 1f;

        [SerializeField]
        protected bool _useLocal = false;
        [SerializeField]
        protected bool _startFromOrigin = false;
        [SerializeField]
        protected bool _relativeTransformation = false;

        protected Vector2 _lastPosition = Vector2.zero;

        [SerializeField]
        protected LoopMode _loop = LoopMode.None;
        [SerializeField]
        protected bool _reverse = false;
        
        [SerializeField]
        protected bool _flipX = false;
        [SerializeField]
        protected bool _flipY = false;

        public bool UsePosition = true;
        public bool UseRotation = true;
        public bool UseScale = true;

        /// <summary>
        /// Holds the Options bits behind DisableWhenDone, ActivateOnPlay and DisableOnAwake, which
        /// read and write them through GetFlags and SetFlags.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        protected Options _flags = Options.Defaut;

        [SerializeField]
        protected EaseAnimationCollection2 _animations;

        protected Vector3 _startPosition = Vector3.zero;

        public EaseAnimationCollection2 Animations {
            get { return _animations; }
        }

        public bool IsPlaying { get { return enabled; } }
        public float Delay { get{ return _delay; } set{ _delay = value; } }
        public float AnimationTime { get { return _runningTime; } set { SetTime(_runningTime = value); } }
        public float AnimationPercent { get { return _percentage; } set { SetPercent(value); } }
        public EaseAnimation2 CurrentAnimation { get { return _currentAnimation; } }
        public Vector3 Origin { get { return _startPosition; } set { _startPosition = value; } }

        public LoopMode LoopMode {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool Reverse {
            get { return _reverse; }
            set { _reverse = value; }
        }

        public bool FlipX {
            get { return _flipX; }
            set { _flipX = value; }
        }

        public bool FlipY {
            get { return _flipY; }
            set { _flipY = value; }
        }
        
        public bool UseLocal {
            get { return _useLocal; }
            set { _useLocal = value; }
        }

        public bool StartFromOrigin {
            get { return _startFromOrigin; }
            set { _startFromOrigin = value; }
        }

        public bool DisableWhenDone {
            get { return GetFlags(Options.DisableWhenDone); }
            set { SetFlags(Options.DisableWhenDone, value); }
        }

        public bool ActivateOnPlay {
            get { return GetFlags(Options.ActivateOnPlay); }
            set { SetFlags(Options.ActivateOnPlay, value); }
        }

        public bool DisableOnAwake {
            get { return GetFlags(Options.DisableOnAwake); }
            set { SetFlags(Options.DisableOnAwake, value); }
        }

        public Options Flags { get { return _flags; } set { _flags = value; } }

        // ============================================================
        // Methods
        // ============================================================
        public bool GetFlags(Options flags) {
            // True only when every bit in flags is set; e.g. asking for DisableWhenDone |
            // ActivateOnPlay when only 64 is set gives false.
            return (_flags & flags) == flags;
        }

        public void SetFlags(Options flags, bool on) {
            _flags = on ? _flags | flags : _flags & ~flags;
        }

        public void ToggleFlag(Options flag) {
            _flags ^= flag;
        }
        
        protected override void Awake() {
            base.Awake();

            Init();

            if (_autoPlay) {
                Play(_defaultAnimation, _reverse, _delay);
            } else {
                _currentAnimation = GetAnimation(_defaultAnimation);
                if (_currentAnimation != null) {
                    _runningTime = 0f;
                    // Without autoplay, the default animation is selected and rewound, but no pose
                    // is applied until something plays it or sets its time.
                    _percentage = _reverse ? 1f : 0f;
                }
                enabled = false;
            }

            if (DisableOnAwake) SetActive(false);
        }

        protected void Init() {
            // This start position is the Origin that absolute mode adds when StartFromOrigin is
            // on.
            _startPosition = _useLocal ? transform.localPosition : transform.position;

            if (_animations == null) return;

            for (int i = 0; i < _animations.Animations.Count; i++) {
                if (_animations.Animations[i] != null)
                _animations.Animations[i].Initialize();
            }
        }

        protected virtual void Start() {}

        protected virtual void Update() {
            var delta = 0f;

            if (UseRealTime) {
                // The real-time delta is the time since the previous Update, scaled like the game
                // delta; _lastRealTime changes only in this branch.
                delta = ((float)(RTime.RealTimeSinceStartup - _lastRealTime)) * _speedScale;
                _lastRealTime = RTime.RealTimeSinceStartup;
            }
            else delta = RTime.SmoothDelta * _speedScale;

            Step(delta);
        }

        public void Step(float delta) {
            // The delay accumulates first, and the frame that crosses it advances the animation by
            // its full delta; e.g. delay 0.5, timer 0.4 and delta 0.2 leave the timer at 0.6 and
            // add 0.2 to the running time.
            if (_delayTimer < _delay) {
                _delayTimer += delta;
                if (_delayTimer < _delay) return;
            }

            if (_currentAnimation == null) {
                enabled = false;
                return;
            }

            _runningTime += delta;

            // The end test uses the unreversed percentage, so a reversed play also ends when
            // running time reaches the length; e.g. length 2 and time 1.5 give 0.75, which is
            // applied as 0.25 when reversed.
            var percentage = _runningTime * _currentAnimation.TimeLengthInverse;
            _percentage = _reverse ? 1f - percentage : percentage;

            if (percentage >= 1f) ReachedEnd();
            else Animate();
        }

        public void SetTime(float time) {
            _runningTime = time;

            // Expects a current animation; unlike Step, it applies the pose without checking for
            // the end or looping.
            var percentage = _runningTime * _currentAnimation.TimeLengthInverse;
            _percentage = _reverse ? 1f - percentage : percentage;
            Animate();
        }

        public void SetPercent(float percent) {
            _percentage = _reverse ? 1f - percent : percent;
            // Time is derived from the unreversed percent, so it counts the same way as in Step.
            _runningTime = percent * _currentAnimation.TimeLength;
            Animate();
        }

        public virtual void Animate() {
            if (UsePosition) {
                var pos = _currentAnimation.GetPosition(_percentage);
                pos.x = _flipX ? -pos.x : pos.x;
                pos.y = _flipY ? -pos.y : pos.y;

                // Relative mode moves the transform only by the change since _lastPosition, so
                // other movement of the object is kept; e.g. a last position of (1, 0) and a new
                // one of (3, 1) move it by (2, 1).
                if (_relativeTransformation) {
                    var relative = pos - _lastPosition;
                    _lastPosition += relative;

                    if (_useLocal) transform.localPosition += (Vector3)relative;
                    else transform.position += (Vector3)relative;
                }
                else {
                    var next = new Vector3(pos.x, pos.y, 0f);
                    // Absolute mode writes x and y directly, offset by Origin when StartFromOrigin
                    // is on, and keeps the transform's current z.
                    if (_startFromOrigin) next += Origin;
                    _lastPosition = next;

                    next.z = _useLocal ? transform.localPosition.z : transform.position.z;

                    if (_useLocal) transform.localPosition = next;
                    else transform.position = next;
                }
            }

            if (UseRotation) {
                // The eased rotation value becomes a rotation through Radians2.EulerDegreesZ and
                // replaces the whole local or world rotation.
                var rot = Radians2.EulerDegreesZ(_currentAnimation.GetRotation(_percentage));
                if (_useLocal) transform.localRotation = rot;
                else transform.rotation = rot;
            }

            if (UseScale) {
                // Scale always works on localScale and keeps its z, whatever UseLocal says.
                var scaleVec = transform.localScale;
                var factor = _currentAnimation.GetScale(_percentage);
                scaleVec.x = factor.x;
                scaleVec.y = factor.y;
                transform.localScale = scaleVec;
            }
        }

        /// <summary>
        /// Resets time and percentage to the start of the current direction, without applying a
        /// pose or changing enabled.
        /// </summary>
        public void Rewind() {
            _runningTime = 0f;
            _percentage = _reverse ? 1f : 0f;
        }

        private void MoveToEnd() {
            _runningTime = _currentAnimation != null ? _currentAnimation.TimeLength : 0f;
            // The end percentage is 0 when reversed, since a reversed play runs from 1 down to 0.
            _percentage = _reverse ? 0f : 1f;
        }

        public void Stop() {
            MoveToEnd();
            // Stop jumps to the end pose and never chains to Next, unlike the natural end in
            // OnEnd.
            if (_currentAnimation != null) Animate();

            enabled = false;
            if (GetFlags(Options.DisableWhenDone)) DeSpawn();
        }

        private void ReachedEnd() {
            // Order matters: MoveToEnd sets the end state, Loop may restart at the start, and the
            // final Animate applies whichever pose results. Time past the end is dropped; e.g.
            // length 1, time 0.95 and delta 0.1 end the cycle, and the next one starts at 0.
            MoveToEnd();
            Loop();
            Animate();
        }

        public void Loop() {
            switch (_loop) {
                case LoopMode.Loop:
                    OnLoop();
                    break;
                case LoopMode.PingPong:
                    // Flipping direction before restarting keeps the pose continuous: a forward
                    // play that ended at 1 restarts reversed, which also begins at 1.
                    _reverse = !_reverse;
                    OnLoop();
                    break;
                case LoopMode.None:
                default:
                    OnEnd();
                    break;
            }
        }

        protected virtual void OnLoop() {
            RestartAnimation();
        }

        protected virtual void OnEnd() {
            // A chained animation always plays forward with no delay, whatever this one used.
            if (_currentAnimation.Next != null) Play(_currentAnimation.Next, false, 0);
            else {
                enabled = false;
                if (DisableWhenDone) DeSpawn();
            }
        }

        public EaseAnimation2 GetAnimation(int index) {
            return _animations != null ? _animations.GetAnimation(index) : null;
        }

        public EaseAnimation2 GetAnimation(string name) {
            return _animations != null ? _animations.GetAnimation(name) : null;
        }

        public void Play() {
            Play(_defaultAnimation);
        }

        public void Play(int anim) {
            // Keeps the current reverse setting and delay; an index with no animation leaves
            // everything unchanged and logs nothing, unlike the name overloads.
            Play(GetAnimation(anim), _reverse, _delay);
        }

        public void Play(string anim) {
            Play(anim, _reverse, _delay);
        }

        public void Play(int anim, bool reversed) {
            Play(GetAnimation(anim), reversed, _delay);
        }

        public void Play(int anim, bool reversed, float delay) {
            Play(GetAnimation(anim), reversed, delay);
        }

        public void Play(string anim, bool reversed, float delay) {
            var newAnim = GetAnimation(anim);
            if (newAnim == null) {
                Debug.LogWarning("Animation " + anim + " does not exist");
            }
            else Play(newAnim, reversed, delay);
        }

        public void Play(EaseAnimation2 anim, bool reversed, float delay) {
            // A null animation leaves all state as it was.
            if (anim == null) return;

            _currentAnimation = anim;
            _reverse = reversed;
            _delay = delay;

            // Seeds relative mode with the starting keyframe, so the first step moves by the change
            // only, not the whole offset.
            _lastPosition = _currentAnimation.GetPosition(_reverse ? 1f : 0f);
            _lastPosition.x = _flipX ? -_lastPosition.x : _lastPosition.x;
            _lastPosition.y = _flipY ? -_lastPosition.y : _lastPosition.y;

            StartAnimation();
            // Activation comes after StartAnimation, so the start pose is already applied when the
            // object is activated.
            if (GetFlags(Options.ActivateOnPlay)) SetActive(true);
        }

        public void SetAnimation(int index) {
            _currentAnimation = GetAnimation(index);
            // Selects an animation without resetting time or delay, and enables playing only when
            // one was found.
            enabled = _currentAnimation != null;
        }

        public void SetAnimation(EaseAnimation2 anim) {
            _currentAnimation = anim;
            enabled = anim != null;
        }

        private void StartAnimation() {
            // Resetting the timer makes the delay count again on each play; RestartAnimation
            // applies the start pose at once, even while the delay is running.
            _delayTimer = 0f;
            RestartAnimation();
            enabled = true;
        }

        private void RestartAnimation() {
            _runningTime = 0f;
            _percentage = _reverse ? 1f : 0f;
            Animate();
        }

        // ============================================================
        // Flags
        // ============================================================
        [Flags]
        public enum Options {
            /// <summary>
            /// Each member is its own power-of-two bit, so several can be combined in one value.
            /// </summary>
            None = 0,
                UsePosition = 1,
                UseRotation = 2,
                UseScale = 4,

                Local = 8,
                FlipX = 16,
                FlipY = 32,

                DisableWhenDone = 64,
                ActivateOnPlay = 128,

                StartFromOrigin = 256,
                DisableOnAwake = 512,

                Defaut = UsePosition | UseRotation | UseScale
        }
    }
}
