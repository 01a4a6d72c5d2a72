/*
 * Keeps a running clock that starts from a given moment and advances by measured local elapsed
 * time. It raises TimerUpdated with the clock value on start, stop, rebase and every interval.
 * Update is the only place the clock moves, adding the time since _previousDateTime, so that field
 * must be reset whenever counting resumes. Time spent stopped is not counted because StartTimer
 * resets it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Valtevel.Events.Timers;

namespace Valtevel.Services.Timers
{
    public class OffsetTimer
    {
        CancellationTokenSource _cancellationTokenSource;

        DateTime _currentDateTime;
        DateTime _previousDateTime;

        TimeSpan _interval;

        bool _isStarted;

        public event EventHandler<OffsetTimerUpdatedEvenArgs> TimerUpdated;

        public OffsetTimer()
            : this(DateTime.Now, TimeSpan.FromMilliseconds(5000))
        {
        }

        public OffsetTimer(TimeSpan interval)
            : this(DateTime.Now, interval)
        {
        }

        public OffsetTimer(DateTime startDateTime, TimeSpan interval)
        {
            _currentDateTime = startDateTime;
            _interval = interval;
        }

        public void SetBaseDateTime(DateTime baseDateTime)
        {
            _currentDateTime = baseDateTime;
            _previousDateTime = DateTime.Now;

            if (!_isStarted)
            {
                return;
            }

            // Restarts the interval from the rebase moment and reports the new value at once.
            BeginTimer();
            Update();
        }

        public void SetInterval(TimeSpan interval)
        {
            _interval = interval;

            // A non-null token source means a loop is running, so only then is it restarted with
            // the new interval.
            if (_cancellationTokenSource != null)
            {
                BeginTimer();
            }
        }

        public void StartTimer()
        {
            if (_isStarted)
            {
                return;
            }
            
            _isStarted = true;
            _previousDateTime = DateTime.Now;
            BeginTimer();
            Update();
        }

        public void StopTimer()
        {
            if (!_isStarted)
            {
                return;
            }
            
            // The final Update adds the time up to the stop moment before counting pauses.
            _isStarted = false;
            CancelTimer();
            Update();
        }

        async void BeginTimer()
        {
            // Cancels any earlier loop first; its pending delay then throws TaskCanceledException
            // and ends it, so only one loop runs.
            CancelTimer();
            _cancellationTokenSource = new CancellationTokenSource();
            while (true)
            {
                try
                {
                    if (_cancellationTokenSource == null)
                    {
                        break;
                    }


                    await Task.Delay(_interval, _cancellationTokenSource.Token);
                    Update();
                }
                catch (TaskCanceledException)
                {
                    break;
                }
            }
        }

        void CancelTimer()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = null;
        }

        void Update()
        {
            var nowDateTime = DateTime.Now;
            // E.g. clock 10:00, previous 15:00:00, now 15:00:05: the clock becomes 10:00:05.
            _currentDateTime += (nowDateTime - _previousDateTime);
            _previousDateTime = nowDateTime;
            TimerUpdated?.Invoke(this, new OffsetTimerUpdatedEvenArgs(_currentDateTime));
        }
    }
}
