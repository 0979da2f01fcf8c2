// Stand-in for the receiver driver framework's repeating timer task (Brimeto.Ssi).
using System;
using System.Threading;

namespace Brimeto.Ssi.Interfaces.Gnss.Positioning
{
    /// <summary>
    /// Runs an action on a pool thread every period while started; created stopped.
    /// </summary>
    public class TimerTask
    {
        private readonly int _periodMilliseconds;
        private readonly Timer _timer;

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
