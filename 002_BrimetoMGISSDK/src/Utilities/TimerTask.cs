using System;
using System.Threading;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Runs an action on a pool thread at a fixed period between Start and Stop; the first run
    /// comes one period after Start.
    /// </summary>
    public class TimerTask
    {
        private readonly Timer _timer;
        private readonly int _periodMilliseconds;

        private TimerTask(int periodMilliseconds, Action action)
        {
            _periodMilliseconds = periodMilliseconds;
            _timer = new Timer(state => action(), null, Timeout.Infinite, Timeout.Infinite);
        }

        public static TimerTask CreateRepeatingTimerTask(int periodMilliseconds, Action action)
        {
            return new TimerTask(periodMilliseconds, action);
        }

        public void Start()
        {
            _timer.Change(_periodMilliseconds, _periodMilliseconds);
        }

        public void Stop()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }
}
