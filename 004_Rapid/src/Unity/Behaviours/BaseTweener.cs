/*
 * Base for components that play a SimpleTween: subclasses apply the value in OnAnimate and finish
 * in OnDone. The component's enabled state is the playing flag. The Play, PlayFrom, In, Out and
 * InOut calls set up the tween and enable it through RunAnimation. Update then advances the tween
 * each frame until it ends, calls OnDone and disables. Reset and Rewind restore the length read
 * from the tween in Awake.
 */
using Rapid.Unity;
using UnityEngine;

namespace Rapid.Unity.Behaviours {
    public abstract class BaseTweener : ComponentExtended, ITweener {
        public SimpleTween Tweener;

        public bool AutoResetOnEnable = false;
        public bool AutoPlayOnEnable = true;
        public bool DisableWhenDone = false;
        public bool DisableOnAwake = false;

        private float _defaultLength = 1f;
        private bool _blockAuto = false;

        public bool IsPlaying { get { return enabled; } }
        public float AnimationPercent { get { return Tweener.Percent; } set { Tweener.Percent = value; } }
        public float AnimationTime { get { return Tweener.Time; } set { Tweener.Time = value; } }
        public float CurrentValue { get { return Tweener.Sample(); } }

        // ----------------------------------- 
        //  Methods
        // -----------------------------------

        protected override void Awake() {
            base.Awake();
            Tweener.Initialize();

            // Recorded once, so Reset and Rewind can restore it after Play(duration) or a PlayFrom
            // with a duration has changed it.
            _defaultLength = Tweener.Length;

            if (DisableOnAwake) SetActive(false);
        }

        protected virtual void OnEnable() {
            if (Tweener == null) Tweener = new SimpleTween();
            // A pending flag from RunAnimation means this OnEnable was caused by a play call, so
            // it is consumed here instead of auto-playing or rewinding over the tween just set up.
            if (_blockAuto) _blockAuto = false;
            else if (AutoPlayOnEnable) Play();
            else if (AutoResetOnEnable) Rewind();
        }

        protected virtual void Update() {
            var delta = RTime.SmoothDelta;
            if (delta <= 0) return;

            var running = Tweener.AdvancePosition(delta);

            // OnAnimate also runs on the final step, so subclasses apply the end value before
            // OnDone.
            OnAnimate();

            if (!running) {
                OnDone();
                enabled = false;
                if (DisableWhenDone) SetActive(false);
            }
        }

        private void RunAnimation() {
            // Enabling the component or activating the object makes Unity call OnEnable, so the
            // flag is set only when one of those is about to happen.
            _blockAuto = !enabled || !Active;

            enabled = true;

            if (!Active) SetActive(true);
        }

        

        public void Play() {
            Reset();

            OnAnimate();
            RunAnimation();
        }

        public void Play(float duration) {
            Reset(duration);

            OnAnimate();
            RunAnimation();

            Tweener.Length = duration;
        }

        public void PlayFrom(float percent) {
            Reset();

            Tweener.SetPercent(percent);

            OnAnimate();
            RunAnimation();
        }

        public void PlayFrom(float percent, float target) {
            Tweener.Length = _defaultLength;
            Tweener.Reset(percent, target);

            OnAnimate();
            RunAnimation();
        }

        public void PlayFrom(float percent, float target, float duration) {
            Tweener.Length = duration;
            Tweener.Reset(percent, target);

            OnAnimate();
            RunAnimation();
        }

        public void Out() {
            Tweener.Loop = LoopMode.None;

            PlayFrom(1f, 0f);
        }

        public void In() {
            Tweener.Loop = LoopMode.None;

            PlayFrom(0f, 1f);
        }

        public void InOut() {
            Tweener.Loop = LoopMode.PingPong;

            PlayFrom(0f, 1f);
            Tweener.Loops = 1;
        }

        public void Reset() {
            Tweener.Reset();
            Tweener.Length = _defaultLength;
        }

        public void Reset(float duration) {
            Tweener.Reset();
            Tweener.Length = duration;
        }

        public void Rewind() {
            Tweener.Rewind();
            Tweener.Length = _defaultLength;
        }

        public void Stop() {
            // Unlike a natural finish, Stop does not call OnDone.
            Rewind();
            enabled = false;
            if (DisableWhenDone) SetActive(false);
        }

        public abstract void OnAnimate();
        public abstract void OnDone();
    }
}
