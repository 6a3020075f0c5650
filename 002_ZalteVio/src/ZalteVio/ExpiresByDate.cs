/*
 * Deactivates its object once the configured date has been reached, using local or UTC time. Start
 * checks once and disables the component when ActivelyUpdateTicks is zero or less; otherwise
 * Update runs the check again every ActivelyUpdateTicks + 1 frames.
 */
using System;
using Rapid.Unity;

namespace ZalteVio
{
    public class ExpiresByDate : MonoExtended
    {
        public int ActivelyUpdateTicks = -1;
        public bool UseUtcTime;

        public int Year;
        public int Month;
        public int Day;
        public int Hour;
        public int Minute;
        public int Second;

        private int _ticks;

        public DateTime Now
        {
            get { return UseUtcTime ? DateTime.UtcNow : DateTime.Now; }
        }
        
        public DateTime ExpiredDate
        {
            // The DateTime constructor throws for out-of-range fields, e.g. Month or Day left at
            // 0.
            get { return new DateTime(Year, Month, Day, Hour, Minute, Second); }   
        }

        private void Start()
        {
            if (HasExpired())
            {
                SetActive(false);
                return;
            }

            if (ActivelyUpdateTicks <= 0)
            {
                enabled = false;
            }
        }

        private void Update()
        {
            // E.g. with 30, the check reruns on the 31st frame and the counter restarts.
            if (++_ticks > ActivelyUpdateTicks)
            {
                _ticks = 0;
                Start();
            }
        }

        public bool HasExpired()
        {
            // Expiry is inclusive: the exact expiry moment already counts as expired.
            return (this.Now.CompareTo(ExpiredDate) >= 0);
        }
    }
}
