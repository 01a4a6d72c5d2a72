/*
 * Event data carrying the single time value an offset timer reports.
 */
using System;

namespace Valtevel.Events.Timers
{
    public class OffsetTimerUpdatedEvenArgs : EventArgs
    {
        public DateTime Now { get; }

        public OffsetTimerUpdatedEvenArgs(DateTime now)
        {
            Now = now;
        }
    }
}
