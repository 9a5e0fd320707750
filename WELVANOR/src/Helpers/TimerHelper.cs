/*
 * Repeats a callback on a fixed interval through Device.StartTimer, which keeps ticking while the
 * tick returns true. Stop or a new Start ends older loops.
 */
using System;

namespace WELVANOR.Helpers
{
    public class TimerHelper
    {
        public bool IsRunning { get; set; }
        private readonly TimeSpan timespan;
        private readonly Action callback;
        private int generation;

        public TimerHelper(TimeSpan timespan, Action callback)
        {
            this.timespan = timespan;
            this.callback = callback;
        }

        public void Start()
        {
            IsRunning = true;
            // Each Start raises generation, so after Start, Start the first loop's captured 1 no
            // longer matches 2 and it ends, avoiding double callbacks.
            var current = ++generation;
            Xamarin.Forms.Device.StartTimer(timespan, () =>
            {
                if (!IsRunning || current != generation)
                {
                    return false;
                }
                callback.Invoke();
                return IsRunning && current == generation;
            });
        }

        public void Stop()
        {
            IsRunning = false;
        }
    }
}
