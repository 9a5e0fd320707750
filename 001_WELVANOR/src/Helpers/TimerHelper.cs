using System;

namespace WELVANOR.Helpers
{
    public class TimerHelper
    {
        public bool IsRunning { get; set; }
        private readonly TimeSpan timespan;
        private readonly Action callback;

        public TimerHelper(TimeSpan timespan, Action callback)
        {
            this.timespan = timespan;
            this.callback = callback;
        }

        /// <summary>
        /// Device.StartTimer repeats while the lambda returns true. After Stop, the next tick skips
        /// the callback and ends the timer.
        /// </summary>
        public void Start()
        {
            IsRunning = true;
            Xamarin.Forms.Device.StartTimer(timespan, () =>
            {
                if (!IsRunning)
                {
                    return IsRunning;
                }
                callback.Invoke();
                return IsRunning;
            });
        }

        public void Stop()
        {
            IsRunning = false;
        }
    }
}
