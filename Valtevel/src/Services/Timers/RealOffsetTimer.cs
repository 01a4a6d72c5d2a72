/*
 * Maps local time onto a base moment: while started, Now is the base plus the local time elapsed
 * since StartTimerUpdating; otherwise it is the base itself. A delay loop raises TimerUpdated
 * every interval with the mapped time, the start moment and the time since the last update.
 * Pausing stops only the events, so Now keeps advancing. Stopping also resets the start moment,
 * and rebasing restarts counting from zero.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Valtevel.Events.Timers;

namespace Valtevel.Services.Timers
{
    public class RealOffsetTimer
    {
        DateTime _baseDateTime, _startDateTime, _previousDateTime;

        TimeSpan _timerInterval;

        CancellationTokenSource _cancellationTokenSource;

        bool _isUpdatingBegun, _isStarted;

        static readonly TimeSpan DefaultTimerInterval;

        public bool IsStarted => _isStarted;
        public DateTime StartDateTime => _startDateTime;

        public DateTime Now => _isStarted ? GetRealDateTime(DateTime.Now) : _baseDateTime;
        public event EventHandler<TimerUpdatedEventArgs> TimerUpdated;

        static RealOffsetTimer()
        {
            // One minute: the TimeSpan arguments are days, hours, minutes and seconds.
            DefaultTimerInterval = new TimeSpan(0, 0, 1, 0);
        }

        public RealOffsetTimer()
            : this(DateTime.Now)
        {
        }

        public RealOffsetTimer(DateTime baseDateTime)
        {
            _baseDateTime = baseDateTime;
        }

        public void StartTimerUpdating()
        {
            StartTimerUpdating(DefaultTimerInterval);
        }

        public void StartTimerUpdating(TimeSpan interval)
        {
            if (_isStarted)
            {
                // Starting twice is rejected; SetBaseDateTime rebases a running timer instead.
                throw new InvalidOperationException("Timer has already started");
            }

            _isStarted = true;

            _timerInterval = interval;
            _startDateTime = DateTime.Now;
            _previousDateTime = _startDateTime;

            BeginUpdating();

            UpdateTime();
        }

        public void StopTimerUpdating()
        {
            CancelUpdating();
            // Resetting to default(DateTime) is what makes UpdateTime skip events while stopped.
            _startDateTime = default(DateTime);

            _isStarted = false;
        }

        public void PauseTimerUpdating()
        {
            CancelUpdating();
        }

        /// <summary>
        /// Does nothing unless started; Pause leaves _isStarted set, so this resumes the events
        /// with an immediate update.
        /// </summary>
        public void ResumeTimerUpdating()
        {
            if (!_isStarted)
            {
                return;
            }

            BeginUpdating();

            UpdateTime();
        }

        public void SetBaseDateTime(DateTime baseDateTime)
        {
            var isStarted = _isStarted;
            StopTimerUpdating();

            _baseDateTime = baseDateTime;

            if (isStarted)
            {
                // Restarting sets the start moment to now, so the offset since the old start is
                // discarded; e.g. rebasing to 20:00 makes Now read 20:00 immediately.
                StartTimerUpdating(_timerInterval);
            }
        }

        async void BeginUpdating()
        {
            if (_isUpdatingBegun)
            {
                return;
            }

            _isUpdatingBegun = true;
            CancelUpdating();

            _cancellationTokenSource = new CancellationTokenSource();

            while (true)
            {
                try
                {
                    if (_cancellationTokenSource == null)
                    {
                        break;
                    }


                    await Task.Delay(_timerInterval, _cancellationTokenSource.Token);
                    UpdateTime();
                }
                catch (TaskCanceledException)
                {
                    break;
                }
            }
        }

        void CancelUpdating()
        {
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource = null;
            }

            _isUpdatingBegun = false;
        }

        void UpdateTime()
        {
            // Skips when the start moment is unset: default(DateTime) has 0 ticks, which is not
            // above any non-negative interval, e.g. 600,000,000 ticks for one minute.
            if (_startDateTime.Ticks <= _timerInterval.Ticks)
            {
                return;
            }

            var nowTime = DateTime.Now;
            // The interval is the time since the previous update, so the first event after
            // starting carries almost zero.
            var interval = GetInterval(nowTime);
            var realTime = GetRealDateTime(nowTime);
            _previousDateTime = nowTime;

            TimerUpdated?.Invoke(this, new TimerUpdatedEventArgs(realTime, _startDateTime, interval));
        }

        DateTime GetRealDateTime(DateTime now)
        {
            // E.g. base 10:00, started 15:00, now 15:30: returns 10:30.
            var offset = now - _startDateTime;

            return _baseDateTime + offset;
        }

        TimeSpan GetInterval(DateTime now)
        {
            return now - _previousDateTime;
        }
    }
}
