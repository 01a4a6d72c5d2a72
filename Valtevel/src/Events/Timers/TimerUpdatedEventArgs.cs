using System;

namespace Valtevel.Events.Timers
{
    public class TimerUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// The timer's time: its base time plus what has passed since it started.
        /// </summary>
        public DateTime NewDateTime { get; }

        public DateTime StartDateTime { get; }

        /// <summary>
        /// Time passed since the previous update.
        /// </summary>
        public TimeSpan Interval { get; }

        public TimerUpdatedEventArgs(DateTime newDateTime, DateTime startDateTime, TimeSpan interval)
        {
            NewDateTime = newDateTime;
            StartDateTime = startDateTime;
            Interval = interval;
        }
    }
}
