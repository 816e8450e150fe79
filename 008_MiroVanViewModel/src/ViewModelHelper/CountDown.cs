/*
 * Counts down whole seconds on a DispatcherTimer. It raises OnStart when started, OnSecodChanged
 * once per remaining second, and OnStop when the count runs out or Stop is called.
 */
using System;
using System.Windows.Threading;

namespace MiroVan.ViewModel.ViewModelHelper
{
    public class CountDown
    {
        public event EventHandler OnStart;
        public event EventHandler OnSecodChanged;
        public event EventHandler OnStop;
        private readonly DispatcherTimer _dispatcherTimer = new DispatcherTimer();
        private int _countSecond;

        public int CurrentSecond
        {
            get { return _countSecond; }
        }

        public CountDown(int countNum)
        {
            // For a negative count no interval or Tick handler is set up, so Start runs a timer
            // that never raises OnSecodChanged or OnStop.
            if (countNum >= 0)
            {
                _countSecond = countNum;
                _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 1);
                _dispatcherTimer.Tick += delegate
                {
                    // With 3, ticks one to three raise OnSecodChanged while CurrentSecond reads 3,
                    // 2 and 1. The fourth tick sees 0, stops and raises OnStop, and then the count
                    // drops to -1.
                    if (_countSecond <= 0)
                    {
                        Stop();
                    }
                    else
                    {
                        OnSecodChanged?.Invoke(this, EventArgs.Empty);
                    }
                    _countSecond--;
                };
            }
        }

        public void Start()
        {
            _dispatcherTimer.Start();
            OnStart?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            // Returning early when the timer is idle means OnStop is raised at most once per run,
            // even if Stop is called again.
            if (!IsRunning()) return;
            _dispatcherTimer.Stop();
            OnStop?.Invoke(this, EventArgs.Empty);
        }

        public void StopNotRaiseEvent()
        {
            if (!IsRunning()) return;

            _dispatcherTimer.Stop();
        }

        public void ResetCountSecound(int countSec)
        {
            // Values of zero or less are ignored, and the timer keeps whatever running state it
            // already has.
            if (countSec > 0)
            {
                _countSecond = countSec;
            }
        }

        public bool IsRunning()
        {
            return _dispatcherTimer.IsEnabled;
        }
    }
}
