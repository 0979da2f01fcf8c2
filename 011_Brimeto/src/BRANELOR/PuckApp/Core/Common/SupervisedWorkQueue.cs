using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using log4net;

using Brimeto.BRANELOR.GalneNix.CoralReef;

namespace Brimeto.BRANELOR.PuckApp.Core.Common
{
	/// <summary>
	/// Runs queued actions one at a time on a WorkQueue while tracking their timing, and logs
	/// actions that expire or fail. All times are offsets on a single Stopwatch, not wall-clock
	/// times.
	/// </summary>
	public class SupervisedWorkQueue: IDisposable
	{
		public SupervisedWorkQueue(ILog log)
		{
			_workQueue = new WorkQueue();
			_logger = log;
			_actions = new Queue<ActionInfo>();
			_failures = new List<ActionInfo>();
			_actionsLock = new Object();
			_watch = Stopwatch.StartNew();
			// Created disarmed; it is armed by ScheduleExpiryCheck only once actions are queued.
			_expiryCheck = new Timer(OnExpiryCheckFired, null, Timeout.Infinite, Timeout.Infinite);
			_actionCount = 0;
		}

		public void Start()
		{
			_workQueue.Start();
		}

		public void Stop()
		{
			_workQueue.Stop();
		}

		/// <summary>
		/// Checks, on a fixed schedule, whether any actions are expired.
		/// Expired and failed actions are logged.
		/// </summary>
		/// <param name="state"></param>
		void OnExpiryCheckFired(object state)
		{
			lock (_actionsLock)
			{
				TimeSpan current = _watch.Elapsed;
				// A started action expires after its StartTime plus ExecutionTimeout, and a
				// waiting one after its QueueTime plus TimeToLive. Example: queued at 2 s with a 5
				// s TTL and still waiting at 8 s, it counts as expired.
				var expired = _actions.Where(a => a.StartTime != null ? (a.StartTime.Value + a.ExecutionTimeout) < current : (a.QueueTime + a.TimeToLive) < current).ToArray();

				if (expired.Any())
				{
					var details = string.Join("\n", expired.Select(ea => ea.DebugMessage(current)).ToArray());
					_logger.ErrorFormat("The following actions have expired: {0}", details);
				}

				// Failures are never removed, so each check logs every failure recorded so far.
				if (_failures.Any())
				{
					_logger.Error("The following actions have failed");
					foreach (ActionInfo failure in _failures)
						_logger.Error(failure.DebugMessage(current), failure.Exception);
				}

				// Re-arms for the next deadline still to come.
				ScheduleExpiryCheck();
			}
		}

		public void LogStatus()
		{
			lock (_actionsLock)
			{
				TimeSpan current = _watch.Elapsed;

				_logger.InfoFormat("Supervised queue: {0} actions have been added since start", _actionCount);

				if (_actions.Any())
				{
					_logger.Info("The following actions are in the queue");
					foreach (var action in _actions)
						_logger.Info(action.DebugMessage(current));
				}
				else
				{
					_logger.Info("No pending or executing actions in the queue");
				}

				if (_failures.Any())
				{
					_logger.Info("The following actions have failed");
					foreach (var failure in _failures)
						_logger.Info(failure.DebugMessage(current), failure.Exception);
				}
				else
				{
					_logger.Info("No failed actions in the queue");
				}
			}
		}

		public void Enqueue(object lockObject, Action method, String name, TimeSpan timeout, TimeSpan timeToLive)
		{
			ActionInfo action;

			lock (_actionsLock)
			{
				// Wraps the counter before the increment so ulong.MaxValue is followed by 1, not
				// an overflow to 0.
				_actionCount %= ulong.MaxValue;
				_actionCount++;
				action = new ActionInfo(_watch.Elapsed, timeout, timeToLive, name, method, lockObject, _actionCount);
				_actions.Enqueue(action);
				ScheduleExpiryCheck();
			}

			// One Consume call is queued per action. Consume takes the head of _actions, so each
			// call works on whatever is at the front, relying on the WorkQueue running its calls
			// in the order they were queued.
			_workQueue.Enqueue(Consume);
		}

		private void ScheduleExpiryCheck()
		{
			// no actions, no timer needed
			if (!_actions.Any())
				return;

			// The earliest deadline still to come uses the same rule as the expiry check, and the
			// timer fires once with no repeat period.
			TimeSpan current = _watch.Elapsed;
			TimeSpan[] deadlines = _actions.Select(a => a.StartTime != null ? a.StartTime.Value + a.ExecutionTimeout : a.QueueTime + a.TimeToLive).Where(d => d > current).ToArray();
			if (deadlines.Length == 0)
				return;
			// Whole milliseconds, rounded up: the timer counts in milliseconds and would otherwise fire
			// just before the deadline.
			TimeSpan delay = TimeSpan.FromMilliseconds(Math.Ceiling((deadlines.Min() - current).TotalMilliseconds));

			if (delay > TimeSpan.Zero)
			{
				// Update the timer to "fire" when the next action expires
				if (!_expiryCheck.Change(delay, TimeSpan.Zero))
					_logger.ErrorFormat("Failed to update the expiry check timer to {0}", delay);
			}
		}

		/// <summary>
		/// (1) `Peek`s at the next action
		/// (2) Grabs the lock of the action's context
		/// (3) `Invoke`s the action
		/// (4.1) `Dequeue`s the action if it threw an exception
		/// (4.2) `Dequeue`s the action if it succeeded
		/// </summary>
		private void Consume()
		{
			// Peek at the next action. Once we start an action, no other action will execute until this action completes
			ActionInfo action;

			lock (_actionsLock)
			{
				// The action stays in _actions while it runs, so expiry checks and LogStatus can
				// see it; it is dequeued only after it finishes.
				action = _actions.Peek();
			}

			// lock the context
			action.StartTime = _watch.Elapsed;
			// Its deadline is now the execution timeout, so the expiry check is re-armed for it.
			lock (_actionsLock)
				ScheduleExpiryCheck();
			if (_logger.IsTraceEnabled)
				_logger.TraceFormat("About to execute {0}", action.DebugMessage(_watch.Elapsed));

			// Actions that share a LockObject never run concurrently with other code that locks
			// the same object.
			lock (action.LockObject)
			{
				if (_logger.IsTraceEnabled)
					_logger.TraceFormat("Executing {0}", action.DebugMessage(_watch.Elapsed));
				try
				{
					// perform any work here
					action.Method();
				}
				catch (Exception exception)
				{
					action.Exception = exception;
					action.EndTime = _watch.Elapsed;

					lock (_actionsLock)
					{
						_failures.Add(action);
						// The failed action is still the head, so Dequeue removes this action. The
						// exception is rethrown to the WorkQueue after it is logged.
						_actions.Dequeue();
					}

					_logger.Error(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Caught exception executing method for: {0}", action), exception);
					throw;
				}
			}

			action.EndTime = _watch.Elapsed;

			lock (_actionsLock)
			{
				if (_logger.IsTraceEnabled)
					_logger.TraceFormat("Finished executing {0}", action.DebugMessage(_watch.Elapsed));
				_actions.Dequeue();
				ScheduleExpiryCheck();
			}
		}

		#region Tracking data
		private class ActionInfo
		{
			private TimeSpan? _startTime;
			private readonly Object _startTimeLock = new object();

			private TimeSpan? _endTime;
			private readonly Object _endTimeLock = new object();

			private Exception _exception;
			private readonly Object _exceptionLock = new object();


			/// <summary>
			/// The action id comes from the queue's counter, so ids restart at 1 after wrapping.
			/// </summary>
			public ActionInfo(TimeSpan queueTime, TimeSpan executionTimeout, TimeSpan timeToLive, String name, Action method, object lockObject, ulong actionId)
			{
				this.QueueTime = queueTime;
				this.ExecutionTimeout = executionTimeout;
				this.TimeToLive = timeToLive;
				this.Name = name;
				this.Method = method;
				this.LockObject = lockObject;
				this.Id = actionId;
			}

			/// <summary>
			/// StartTime, EndTime and Exception have their own locks because the consumer thread
			/// writes them while the timer and logging threads read them.
			/// </summary>
			public TimeSpan? StartTime
			{
				get { lock (_startTimeLock) return _startTime; }
				set { lock (_startTimeLock) _startTime = value; }
			}

			public TimeSpan? EndTime
			{
				get { lock (_endTimeLock) return _endTime; }
				set { lock (_endTimeLock) _endTime = value; }
			}
			
			public Exception Exception
			{
				get { lock (_exceptionLock) return _exception; }
				set { lock (_exceptionLock) _exception = value; }
			}
			
			public TimeSpan QueueTime { get; private set; }
			public TimeSpan ExecutionTimeout { get; private set; }
			public TimeSpan TimeToLive { get; private set; }

			public String Name { get; private set; }
			public Action Method { get; private set; }
			public Object LockObject { get; private set; }
			public UInt64 Id { get; private set; }

			public String DebugMessage(TimeSpan current)
			{
				return string.Format(
					System.Globalization.CultureInfo.InvariantCulture,
					"id: {6}, name: {0}, in queue for: {1}, run for: {2}, execution timeout: {3}, time to live: {4}, queued {5} ago",
					this.Name, 
					this.StartTime		.HasValue ? this.StartTime.Value - this.QueueTime	: current - this.QueueTime
					, this.StartTime	.HasValue 
										? string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}",
										this.EndTime .HasValue 
													? this.EndTime.Value - this.StartTime.Value 
													: current - this.StartTime.Value) 
										: "not started"
					, this.ExecutionTimeout, this.TimeToLive, current - this.QueueTime, this.Id);
			}
		}
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Each member is set to null after disposal, so calling Dispose again skips members
		/// already released.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				if ( null != _workQueue)
				{
					_workQueue.Dispose();
					_workQueue = null;
				}

				if ( null != _watch)
				{
					_watch.Stop();
					_watch = null;
				}

				if (null != _expiryCheck)
				{
					_expiryCheck.Dispose();
					_expiryCheck = null;
				}
			}
		}

		#endregion

		private Queue<ActionInfo> _actions;
		private List<ActionInfo> _failures;
		private object _actionsLock;
		private ulong _actionCount;

		private WorkQueue _workQueue;
		private ILog _logger;
		private Stopwatch _watch;
		private Timer _expiryCheck;
	}


}
