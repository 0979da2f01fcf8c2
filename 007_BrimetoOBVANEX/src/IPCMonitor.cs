using System.Threading;
using System;
using OpenNETCF.Threading;
using System.Windows.Forms;
using Brimeto.OBVANEX.Utilities;
using Brimeto.OBVANEX;


namespace Brimeto.OBVANEX
{
	/// <summary>
	/// Inter-process communication monitor
	/// </summary>
	public class IPCMonitor : IDisposable
	{
		#region Delegate declarations
		/// <summary>
		/// Handlers are called on the monitor thread, not the UI thread.
		/// </summary>
		public delegate void IPCEventHandler(IPCEventType eventType);		
		#endregion

		#region Event declarations
		public event IPCEventHandler OnIPCEvent;
		#endregion

		#region Constructor
		/// <summary>
		/// Initialization constructor
		/// </summary>
		/// <param name="form">Form on which to execute calls</param>
		public IPCMonitor(ImageCaptureForm form)
		{
			_form = form;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Starts the communication monitor.  Stops any existing monitor before re-starting.  Calling Stop()
		/// is not necessary before Start, except as a preventative measure
		/// </summary>
		public void Start()
		{
			if (_thread != null)
			{
				// If it's already running, just stop it and re-start
				this.Stop();
			}

			// Reset both events so a signal left by a previous Stop does not end the new thread
			// immediately.
			_endThreadEvent.Reset();
			_sleepEvent.Reset();
			_thread = new System.Threading.Thread(new ThreadStart(CheckEvents));
			// Background thread, so it never keeps the process alive after the form closes.
			_thread.IsBackground = true;
			_thread.Start();
		}

		/// <summary>
		/// Stops the communication monitor.
		/// </summary>
		public void Stop()
		{
			if (_thread == null)
			{
				return;
			}

			Interrupt();
			// Wakes CheckEvents from the sleep.
			_sleepEvent.Set();
			// Join waits until CheckEvents has left its wait loop before the thread is dropped.
			_thread.Join();
			_thread = null;
		} 
		#endregion

		#region Interruption Methods
		private void Interrupt()
		{
			_endThreadEvent.Set();
			_sleepEvent.Set();
		}
		#endregion

		#region Thread methods
		/// <summary>
		/// Checks the named events and calls external method to handle
		/// </summary>
		private void CheckEvents()
		{
			bool createdNew = false;

            OpenNETCF.Threading.EventWaitHandle startEvent = new OpenNETCF.Threading.EventWaitHandle(
                    false, OpenNETCF.Threading.EventResetMode.ManualReset, "Brimeto.TerraFlex.ImageCapture.Start", out createdNew);
            OpenNETCF.Threading.EventWaitHandle exitEvent = new OpenNETCF.Threading.EventWaitHandle(
                    false, OpenNETCF.Threading.EventResetMode.ManualReset, "Brimeto.TerraFlex.ImageCapture.Exit", out createdNew);
		
			// Order sets the WaitAny index: 0 ends the loop, 1 is Start, 2 is Exit.
			OpenNETCF.Threading.EventWaitHandle[] events = new OpenNETCF.Threading.EventWaitHandle[] 
									{
										_endThreadEvent,
                                        startEvent,
                                        exitEvent
									};

			int signaledIndex;
			while ((signaledIndex = OpenNETCF.Threading.EventWaitHandle.WaitAny(events)) != 0)
			{
				// Fire appropriate event that was triggered.
				if (signaledIndex == 1)    
				{
                    // Manual-reset events are cleared before handling so one signal fires only one
                    // event.
                    startEvent.Reset();
                    FireEvent(IPCEventType.Start, exitEvent);
				}
				else if (signaledIndex == 2)  // Shutdown
				{
					exitEvent.Reset();
					// Exit is reported, but the loop continues until _endThreadEvent is set.
					FireEvent(IPCEventType.Exit, exitEvent);
				}
			}
		}

		/// <summary>
		/// Calls an external function based on the event triggered
		/// </summary>
		/// <param name="eventType">Type of event</param>
		private void FireEvent(IPCEventType eventType, OpenNETCF.Threading.EventWaitHandle exitEvent)
		{
			if (OnIPCEvent != null)
			{
				// if this delegate throws an exception, we don't know who caused it (since there could be
				// several subscribers), so abort IPC monitoring to prevent repeated exceptions.  
				// 
				// Responsibility falls on this class' subscriber to ensure thread-safety in the event that the 
				// event is fired repeatedly, and on this subscriber's primary module to ensure that exceptions 
				// are handled as appropriate.
				try
				{
                    OnIPCEvent(eventType);
				}
				catch (Exception)
				{
					Interrupt();
					// Also sets the named Exit event, which other processes waiting on that name
					// can see.
					exitEvent.Set();
				}
			}
		}
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Interrupt();
			_sleepEvent.Set();
			// The thread is not joined; it ends on its own once it sees the end event.
			_thread = null;
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Private variables
		private OpenNETCF.Threading.EventWaitHandle _endThreadEvent = new OpenNETCF.Threading.EventWaitHandle(false, OpenNETCF.Threading.EventResetMode.ManualReset);
		private OpenNETCF.Threading.EventWaitHandle _sleepEvent = new OpenNETCF.Threading.EventWaitHandle(false, OpenNETCF.Threading.EventResetMode.AutoReset);
				
		private ImageCaptureForm _form;
		private Thread _thread;
		#endregion

		#region Public type declarations
		public enum IPCEventType
		{
			None,
			Start,
			Exit,
		}
		#endregion
	}
}
