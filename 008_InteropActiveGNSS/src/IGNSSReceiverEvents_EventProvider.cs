using System; 
using System.Runtime.InteropServices; 
using System.Collections; 

namespace Interop.ActiveGNSS
{
	/// <summary>
	/// Provides the IGNSSReceiverEvents_Event events by advising sink helpers on the COM connection point
	/// </summary>
	internal sealed partial class IGNSSReceiverEvents_EventProvider : IGNSSReceiverEvents_Event, IDisposable
	{ 
		// ConnectionPointContainer object ref
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer; 
		// An ArrayList aggregating all our EventSinkHelpers 
		private System.Collections.ArrayList m_aEventSinkHelpers;
		// ConnectionPoints created 
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
		
		// Initialization method - find the connPoint for the event 
		// interface IID in the connPointContainer and create the 
		// list that holds the EventSinkHelper objects.
		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint pICP = null;
			// The event interface IID is built from its raw 16 bytes in Guid byte order. It must
			// match the interface the COM component exposes, or no connection point is found.
			Guid gHandlerGUID = new Guid(new byte[]{0xb6, 0x9b, 0xaf, 0x25, 0xe6, 0x4d, 0xb0, 0x47, 0xa5, 0xc3, 0x39, 0x38, 0xa6, 0xa5, 0xba, 0xb8});
			// FindConnectionPoint asks the container for the one connection point serving this
			// event interface. Every handler of every event kind is advised on that same point.
			m_ConnectionPointContainer.FindConnectionPoint(ref gHandlerGUID,	out pICP);
			// This field doubles as the "initialised" flag. Adders call Init only while it is
			// null, and the last removal sets it back to null.
			m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) pICP;
			// The list is created together with the connection point and cleared together with it.
			// Removers test only the list for null, so the two fields must be set and reset as a
			// pair.
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}
		/// <summary>
		/// Each add advises a new sink helper, even when the same handler is added twice. Adding a
		/// handler N times gives N separate COM connections, and each must be removed by its own
		/// remove call.
		/// </summary>
		public void add_OnDeviceStatus(IGNSSReceiverEvents_OnDeviceStatusEventHandler handler)
		{
			// The lock is taken on this instance, so code elsewhere that locks on the provider
			// object shares it. Init, Advise and the list update run as one step under it.
			System.Threading.Monitor.Enter(this);
			try
			{
				// The connection point is found only on first use, or again after the last handler
				// was removed. Until then no COM round trip is made.
				if (m_ConnectionPoint == null)	Init();
				// The helper is the COM sink. Only the delegate field for this event is set on it,
				// and the other delegate fields stay as the helper leaves them.
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				// Advise runs before the helper is stored. If it throws, the helper is never added
				// to the list and no cookie is kept.
				m_ConnectionPoint.Advise(helper, out cookie);
				// The cookie is the only handle Unadvise accepts. It must be stored on the helper,
				// or this connection could not be torn down later.
				helper.m_dwCookie = cookie;
				// The delegate is assigned after Advise. A callback arriving between the two finds
				// this field still unset.
				helper.m_OnDeviceStatusDelegate = handler;
				// The list keeps the helper reachable from managed code for as long as it is
				// advised. The remove methods find it through this list.
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				// Exit sits in finally, so the lock is released even when Init or Advise throws.
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This removes one subscription: the first helper whose OnDeviceStatus delegate equals the
		/// handler. If no helper matches, nothing changes.
		/// </summary>
		public void remove_OnDeviceStatus(IGNSSReceiverEvents_OnDeviceStatusEventHandler handler)
		{
			// This takes the same lock as the add methods, so the list and the connection point
			// cannot change during the scan.
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				// The count is read before the loop. The loop breaks right after RemoveAt, so the
				// shrunk list is never indexed past its end.
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					// Every entry is an IGNSSReceiverEvents_SinkHelper, because only the add
					// methods put items in this list.
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					// Helpers added for other events have a null delegate here and are skipped.
					// Delegate Equals compares target and method, so a new delegate wrapping the
					// same method on the same object still matches.
					if (helper.m_OnDeviceStatusDelegate != null && helper.m_OnDeviceStatusDelegate.Equals(handler))
					{
						// The helper leaves the list before Unadvise. If Unadvise throws, the
						// helper is already out of the list.
						m_aEventSinkHelpers.RemoveAt(i);
						// Unadvise uses the cookie saved when the helper was advised. After it
						// returns, this helper's connection is closed.
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						// iSize is the count before removal, so 1 means the list is now empty.
						// Only then is the shared connection point given up.
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							// Setting this to null makes the next add run Init again and fetch a
							// fresh connection point from the container.
							m_ConnectionPoint = null;
							// A null list makes later remove calls return at once until a handler
							// is added again.
							m_aEventSinkHelpers = null;
						}
						// Only one match is removed per call. Removing a handler that was added
						// several times needs one remove call per add.
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				// Exit sits in finally, so the lock is released even if Unadvise or
				// ReleaseComObject throws.
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This follows the same pattern as add_OnDeviceStatus. It is a separate helper and
		/// connection whose only delegate set here is OnAntennaStatus.
		/// </summary>
		public void add_OnAntennaStatus(IGNSSReceiverEvents_OnAntennaStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				// The delegate is set after Advise, so an early callback finds this field unset.
				helper.m_OnAntennaStatusDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This removes the first helper whose OnAntennaStatus delegate equals the handler. Helpers
		/// for other events are left alone.
		/// </summary>
		public void remove_OnAntennaStatus(IGNSSReceiverEvents_OnAntennaStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				// The count is taken before removal, so after the break iSize == 1 means the list
				// is now empty.
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnAntennaStatusDelegate != null && helper.m_OnAntennaStatusDelegate.Equals(handler))
					{
						// The list entry goes before Unadvise, in the same order as every other
						// remover.
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						// The connection point and list are dropped together here, so the next add
						// runs Init again.
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This adds an OnErrorStatus subscription as its own advised helper. Repeated adds of the
		/// same handler create repeated connections.
		/// </summary>
		public void add_OnErrorStatus(IGNSSReceiverEvents_OnErrorStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				// If Advise throws, the lock is still released in finally and the list is
				// unchanged.
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnErrorStatusDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This removes the first matching OnErrorStatus helper. If the list is null because
		/// nothing is subscribed, it returns at once.
		/// </summary>
		public void remove_OnErrorStatus(IGNSSReceiverEvents_OnErrorStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					// The null check skips helpers advised for other events, since their
					// OnErrorStatus delegate is null.
					if (helper.m_OnErrorStatusDelegate != null && helper.m_OnErrorStatusDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnReceiverStatus adder, which advises one helper per call on the shared
		/// connection point.
		/// </summary>
		public void add_OnReceiverStatus(IGNSSReceiverEvents_OnReceiverStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnReceiverStatusDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnReceiverStatus remover. It removes one match per call and releases the
		/// connection point when the list empties.
		/// </summary>
		public void remove_OnReceiverStatus(IGNSSReceiverEvents_OnReceiverStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnReceiverStatusDelegate != null && helper.m_OnReceiverStatusDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnReceiverCapabilities adder. The first add after construction or after a
		/// full removal runs Init.
		/// </summary>
		public void add_OnReceiverCapabilities(IGNSSReceiverEvents_OnReceiverCapabilitiesEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnReceiverCapabilitiesDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnReceiverCapabilities remover. It matches with delegate Equals and takes
		/// only the first match.
		/// </summary>
		public void remove_OnReceiverCapabilities(IGNSSReceiverEvents_OnReceiverCapabilitiesEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnReceiverCapabilitiesDelegate != null && helper.m_OnReceiverCapabilitiesDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnReceiverSettings adder, using the same helper-per-subscription pattern.
		/// </summary>
		public void add_OnReceiverSettings(IGNSSReceiverEvents_OnReceiverSettingsEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnReceiverSettingsDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnReceiverSettings remover. It unadvises only the cookie stored on the
		/// matched helper.
		/// </summary>
		public void remove_OnReceiverSettings(IGNSSReceiverEvents_OnReceiverSettingsEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnReceiverSettingsDelegate != null && helper.m_OnReceiverSettingsDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnDeviceTime adder, which gives each call its own cookie and helper.
		/// </summary>
		public void add_OnDeviceTime(IGNSSReceiverEvents_OnDeviceTimeEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnDeviceTimeDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnDeviceTime remover. Removing the last helper of any event kind closes the
		/// shared connection point.
		/// </summary>
		public void remove_OnDeviceTime(IGNSSReceiverEvents_OnDeviceTimeEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnDeviceTimeDelegate != null && helper.m_OnDeviceTimeDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnPosition adder. Every handler added here is a separate connection on the
		/// same point.
		/// </summary>
		public void add_OnPosition(IGNSSReceiverEvents_OnPositionEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnPositionDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnPosition remover, which removes only the first helper holding an equal
		/// delegate.
		/// </summary>
		public void remove_OnPosition(IGNSSReceiverEvents_OnPositionEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnPositionDelegate != null && helper.m_OnPositionDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnConstellation adder, which advises a new helper under the instance lock.
		/// </summary>
		public void add_OnConstellation(IGNSSReceiverEvents_OnConstellationEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnConstellationDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnConstellation remover. Duplicate subscriptions need one call each.
		/// </summary>
		public void remove_OnConstellation(IGNSSReceiverEvents_OnConstellationEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnConstellationDelegate != null && helper.m_OnConstellationDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRealtimeSettings adder, using the same order: Init if needed, Advise,
		/// store the cookie, set the delegate, add to the list.
		/// </summary>
		public void add_OnRealtimeSettings(IGNSSReceiverEvents_OnRealtimeSettingsEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnRealtimeSettingsDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRealtimeSettings remover. The list entry is removed before the cookie is
		/// unadvised.
		/// </summary>
		public void remove_OnRealtimeSettings(IGNSSReceiverEvents_OnRealtimeSettingsEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnRealtimeSettingsDelegate != null && helper.m_OnRealtimeSettingsDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTCCapabilities adder, sharing the connection point found by Init.
		/// </summary>
		public void add_OnRTCCapabilities(IGNSSReceiverEvents_OnRTCCapabilitiesEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnRTCCapabilitiesDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTCCapabilities remover. If the list empties, the connection point is
		/// released and both fields become null.
		/// </summary>
		public void remove_OnRTCCapabilities(IGNSSReceiverEvents_OnRTCCapabilitiesEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnRTCCapabilitiesDelegate != null && helper.m_OnRTCCapabilitiesDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTCStatus adder, which makes one helper and one cookie per call.
		/// </summary>
		public void add_OnRTCStatus(IGNSSReceiverEvents_OnRTCStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnRTCStatusDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTCStatus remover. It returns without change when no subscription exists.
		/// </summary>
		public void remove_OnRTCStatus(IGNSSReceiverEvents_OnRTCStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnRTCStatusDelegate != null && helper.m_OnRTCStatusDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTCCorrectionDetails adder, advising a new helper on the shared point.
		/// </summary>
		public void add_OnRTCCorrectionDetails(IGNSSReceiverEvents_OnRTCCorrectionDetailsEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnRTCCorrectionDetailsDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTCCorrectionDetails remover, which removes only the first equal delegate.
		/// </summary>
		public void remove_OnRTCCorrectionDetails(IGNSSReceiverEvents_OnRTCCorrectionDetailsEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnRTCCorrectionDetailsDelegate != null && helper.m_OnRTCCorrectionDetailsDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnOmniSTARStatus adder, following the same pattern and lock as the other
		/// adders.
		/// </summary>
		public void add_OnOmniSTARStatus(IGNSSReceiverEvents_OnOmniSTARStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnOmniSTARStatusDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnOmniSTARStatus remover. The last removal resets the provider to its
		/// uninitialised state.
		/// </summary>
		public void remove_OnOmniSTARStatus(IGNSSReceiverEvents_OnOmniSTARStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnOmniSTARStatusDelegate != null && helper.m_OnOmniSTARStatusDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnExternalStatus adder, where each add is its own connection.
		/// </summary>
		public void add_OnExternalStatus(IGNSSReceiverEvents_OnExternalStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnExternalStatusDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnExternalStatus remover, which matches with delegate Equals.
		/// </summary>
		public void remove_OnExternalStatus(IGNSSReceiverEvents_OnExternalStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnExternalStatusDelegate != null && helper.m_OnExternalStatusDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnSBASStatus adder. Init runs only when no connection point is held.
		/// </summary>
		public void add_OnSBASStatus(IGNSSReceiverEvents_OnSBASStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnSBASStatusDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnSBASStatus remover, which removes one helper per call.
		/// </summary>
		public void remove_OnSBASStatus(IGNSSReceiverEvents_OnSBASStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnSBASStatusDelegate != null && helper.m_OnSBASStatusDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTKRadioStatus adder, which advises its helper before adding it to the
		/// list.
		/// </summary>
		public void add_OnRTKRadioStatus(IGNSSReceiverEvents_OnRTKRadioStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnRTKRadioStatusDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTKRadioStatus remover, which unadvises the stored cookie of the first
		/// match.
		/// </summary>
		public void remove_OnRTKRadioStatus(IGNSSReceiverEvents_OnRTKRadioStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnRTKRadioStatusDelegate != null && helper.m_OnRTKRadioStatusDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTKRadioErrorInfo adder, giving each call its own helper.
		/// </summary>
		public void add_OnRTKRadioErrorInfo(IGNSSReceiverEvents_OnRTKRadioErrorInfoEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnRTKRadioErrorInfoDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTKRadioErrorInfo remover. An empty or null list leaves everything
		/// unchanged.
		/// </summary>
		public void remove_OnRTKRadioErrorInfo(IGNSSReceiverEvents_OnRTKRadioErrorInfoEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnRTKRadioErrorInfoDelegate != null && helper.m_OnRTKRadioErrorInfoDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTKRadioFrequency adder, on the same shared connection point.
		/// </summary>
		public void add_OnRTKRadioFrequency(IGNSSReceiverEvents_OnRTKRadioFrequencyEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnRTKRadioFrequencyDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTKRadioFrequency remover, which removes only the first match.
		/// </summary>
		public void remove_OnRTKRadioFrequency(IGNSSReceiverEvents_OnRTKRadioFrequencyEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnRTKRadioFrequencyDelegate != null && helper.m_OnRTKRadioFrequencyDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnITRFEpochStatus adder, which advises a new helper under the lock.
		/// </summary>
		public void add_OnITRFEpochStatus(IGNSSReceiverEvents_OnITRFEpochStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnITRFEpochStatusDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnITRFEpochStatus remover. It releases the connection point when the list
		/// empties.
		/// </summary>
		public void remove_OnITRFEpochStatus(IGNSSReceiverEvents_OnITRFEpochStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnITRFEpochStatusDelegate != null && helper.m_OnITRFEpochStatusDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTXSubscriptionStatus adder, making one connection per call.
		/// </summary>
		public void add_OnRTXSubscriptionStatus(IGNSSReceiverEvents_OnRTXSubscriptionStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnRTXSubscriptionStatusDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnRTXSubscriptionStatus remover, which matches with delegate Equals.
		/// </summary>
		public void remove_OnRTXSubscriptionStatus(IGNSSReceiverEvents_OnRTXSubscriptionStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnRTXSubscriptionStatusDelegate != null && helper.m_OnRTXSubscriptionStatusDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnLoggingStatus adder, with Init, Advise and the list add all under one
		/// lock.
		/// </summary>
		public void add_OnLoggingStatus(IGNSSReceiverEvents_OnLoggingStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)	Init();
				IGNSSReceiverEvents_SinkHelper helper = new IGNSSReceiverEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(helper, out cookie);
				helper.m_dwCookie = cookie;
				helper.m_OnLoggingStatusDelegate = handler;
				m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		/// <summary>
		/// This is the OnLoggingStatus remover. Duplicates need one call each.
		/// </summary>
		public void remove_OnLoggingStatus(IGNSSReceiverEvents_OnLoggingStatusEventHandler handler)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Selectively removing the event handler means that we 
				// find the sink helper holding this handler and remove 
				// only that one from the list.
				if (m_aEventSinkHelpers == null) return;
				int iSize = m_aEventSinkHelpers.Count;
				for (int i=0;i<iSize ;i++)
				{
					IGNSSReceiverEvents_SinkHelper helper = (IGNSSReceiverEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (helper.m_OnLoggingStatusDelegate != null && helper.m_OnLoggingStatusDelegate.Equals(handler))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(helper.m_dwCookie);
						if (iSize == 1) // We just removed the last sink
						{
							// Release the connection point object
							Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
							m_aEventSinkHelpers = null;
						}
						break; // If the list contains duplicates, 
								// this will remove the first occurance. 
								// Call this function again if you know the 
								// list contains duplicates.
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
		
		/// <summary>Constructor</summary>
		/// <param name="connectionPointContainer">
		/// COM object that implements IConnectionPointContainer
		/// </param>
		public IGNSSReceiverEvents_EventProvider(Object connectionPointContainer)
		{
			// Only the container is kept here. No connection point is looked up until the first
			// handler is added, and a wrong object type makes this cast throw.
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)connectionPointContainer;
		}
		/// <summary>
		/// Runs the finalization cleanup now and suppresses later finalization
		/// </summary>
	    public void Dispose()
	    {
	        // This unadvises every sink and releases the connection point at once, on the calling thread.
	        System.Threading.Monitor.Enter(this);
	        try
	        {
	            if (m_ConnectionPoint != null)
	            {
	                foreach (IGNSSReceiverEvents_SinkHelper helper in m_aEventSinkHelpers)
	                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
	                Marshal.ReleaseComObject(m_ConnectionPoint);
	                m_ConnectionPoint = null;
	                m_aEventSinkHelpers = null;
	            }
	        }
	        finally
	        {
	            System.Threading.Monitor.Exit(this);
	        }
		    // Finalization is then suppressed, so the same cleanup is not run a second time by the
		    // finalizer.
		    GC.SuppressFinalize(this);
	    }
	}
}
