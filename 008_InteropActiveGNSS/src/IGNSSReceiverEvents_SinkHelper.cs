/*
 * Receives receiver event callbacks through the IGNSSReceiverEvents interface and passes each one
 * on to a .NET delegate held in a matching public field. Every interface method checks its own
 * field and, when that field is set, calls it with the same arguments in the same order. When the
 * field is null the call returns at once, so any event with no handler is dropped without error or
 * trace. The fields are the only state, and the class has no logic beyond this field-per-callback
 * forwarding. Other code in the same assembly creates the sink and fills in the delegates it
 * wants.
 */
namespace Interop.ActiveGNSS
{
    using System.Runtime.InteropServices;

	/// <summary>
	/// ClassInterfaceType.None stops COM from exposing an automatic class interface, so COM callers
	/// reach this object only through IGNSSReceiverEvents; FHidden marks the type as hidden in type
	/// library browsers.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class IGNSSReceiverEvents_SinkHelper : IGNSSReceiverEvents
	{
		/// <summary>
		/// Each delegate field serves exactly one callback method below, and null means that event
		/// is ignored. Assigning a field replaces its handler, while combining delegates into it
		/// lets one callback reach several handlers in turn.
		/// </summary>
		public IGNSSReceiverEvents_OnDeviceStatusEventHandler m_OnDeviceStatusDelegate;
		public IGNSSReceiverEvents_OnAntennaStatusEventHandler m_OnAntennaStatusDelegate;
		public IGNSSReceiverEvents_OnErrorStatusEventHandler m_OnErrorStatusDelegate;
		public IGNSSReceiverEvents_OnReceiverStatusEventHandler m_OnReceiverStatusDelegate;
		public IGNSSReceiverEvents_OnReceiverCapabilitiesEventHandler m_OnReceiverCapabilitiesDelegate;
		public IGNSSReceiverEvents_OnReceiverSettingsEventHandler m_OnReceiverSettingsDelegate;
		public IGNSSReceiverEvents_OnDeviceTimeEventHandler m_OnDeviceTimeDelegate;
		public IGNSSReceiverEvents_OnPositionEventHandler m_OnPositionDelegate;
		public IGNSSReceiverEvents_OnConstellationEventHandler m_OnConstellationDelegate;
		public IGNSSReceiverEvents_OnRealtimeSettingsEventHandler m_OnRealtimeSettingsDelegate;
		public IGNSSReceiverEvents_OnRTCCapabilitiesEventHandler m_OnRTCCapabilitiesDelegate;
		public IGNSSReceiverEvents_OnRTCStatusEventHandler m_OnRTCStatusDelegate;
		public IGNSSReceiverEvents_OnRTCCorrectionDetailsEventHandler m_OnRTCCorrectionDetailsDelegate;
		public IGNSSReceiverEvents_OnOmniSTARStatusEventHandler m_OnOmniSTARStatusDelegate;
		public IGNSSReceiverEvents_OnExternalStatusEventHandler m_OnExternalStatusDelegate;
		public IGNSSReceiverEvents_OnSBASStatusEventHandler m_OnSBASStatusDelegate;
		public IGNSSReceiverEvents_OnRTKRadioStatusEventHandler m_OnRTKRadioStatusDelegate;
		public IGNSSReceiverEvents_OnRTKRadioErrorInfoEventHandler m_OnRTKRadioErrorInfoDelegate;
		public IGNSSReceiverEvents_OnRTKRadioFrequencyEventHandler m_OnRTKRadioFrequencyDelegate;
		public IGNSSReceiverEvents_OnITRFEpochStatusEventHandler m_OnITRFEpochStatusDelegate;
		public IGNSSReceiverEvents_OnRTXSubscriptionStatusEventHandler m_OnRTXSubscriptionStatusDelegate;
		public IGNSSReceiverEvents_OnLoggingStatusEventHandler m_OnLoggingStatusDelegate;
		/// <summary>
		/// Starts at zero in the constructor and is public so that code outside this class can
		/// store a value in it.
		/// </summary>
		public int m_dwCookie;

		/// <summary>
		/// Gets the connection state and the device state together in one call, and both go to the
		/// handler unchanged.
		/// </summary>
		public void OnDeviceStatus(ConnectionStatus connectionStatus, DeviceStatus deviceStatus)
		{
			if (m_OnDeviceStatusDelegate != null)
			{
				m_OnDeviceStatusDelegate(connectionStatus, deviceStatus);
				return;
			}
		}

		public void OnAntennaStatus(AntennaStatus antennaStatus)
		{
			if (m_OnAntennaStatusDelegate != null)
			{
				m_OnAntennaStatusDelegate(antennaStatus);
				return;
			}
		}

		/// <summary>
		/// The message string goes to the handler as it arrives, so a handler must allow for it
		/// being null or empty.
		/// </summary>
		public void OnErrorStatus(ErrorStatus errorStatus, string message)
		{
			if (m_OnErrorStatusDelegate != null)
			{
				m_OnErrorStatusDelegate(errorStatus, message);
				return;
			}
		}

		public void OnReceiverStatus(ReceiverStatus receiverStatus)
		{
			if (m_OnReceiverStatusDelegate != null)
			{
				m_OnReceiverStatusDelegate(receiverStatus);
				return;
			}
		}

		public void OnReceiverCapabilities(ReceiverCapabilities receiverCapabilities)
		{
			if (m_OnReceiverCapabilitiesDelegate != null)
			{
				m_OnReceiverCapabilitiesDelegate(receiverCapabilities);
				return;
			}
		}

		/// <summary>
		/// Carries the settings object together with an integer code and a message. This method
		/// does not check either value; reading them is left to the handler.
		/// </summary>
		public void OnReceiverSettings(ReceiverSettings receiverSettings, int code, string message)
		{
			if (m_OnReceiverSettingsDelegate != null)
			{
				m_OnReceiverSettingsDelegate(receiverSettings, code, message);
				return;
			}
		}

		public void OnDeviceTime(DeviceTime deviceTime)
		{
			if (m_OnDeviceTimeDelegate != null)
			{
				m_OnDeviceTimeDelegate(deviceTime);
				return;
			}
		}

		/// <summary>
		/// Forwards the position object by reference, with no copy or check, so the handler sees
		/// exactly what the caller passed in.
		/// </summary>
		public void OnPosition(PositionVelocity position)
		{
			if (m_OnPositionDelegate != null)
			{
				m_OnPositionDelegate(position);
				return;
			}
		}

		public void OnConstellation(Constellation constellation)
		{
			if (m_OnConstellationDelegate != null)
			{
				m_OnConstellationDelegate(constellation);
				return;
			}
		}

		/// <summary>
		/// Takes the same three arguments as OnReceiverSettings and forwards them in the same
		/// order.
		/// </summary>
		public void OnRealtimeSettings(RealtimeSettings realtimeSettings, int code, string message)
		{
			if (m_OnRealtimeSettingsDelegate != null)
			{
				m_OnRealtimeSettingsDelegate(realtimeSettings, code, message);
				return;
			}
		}

		public void OnRTCCapabilities(RTCCapabilities capabilities)
		{
			if (m_OnRTCCapabilitiesDelegate != null)
			{
				m_OnRTCCapabilitiesDelegate(capabilities);
				return;
			}
		}

		public void OnRTCStatus(RTCStatus status)
		{
			if (m_OnRTCStatusDelegate != null)
			{
				m_OnRTCStatusDelegate(status);
				return;
			}
		}

		/// <summary>
		/// Passes the whole corrections collection as a single argument rather than raising one
		/// call for each entry.
		/// </summary>
		public void OnRTCCorrectionDetails(RTCCorrectionCollection corrections)
		{
			if (m_OnRTCCorrectionDetailsDelegate != null)
			{
				m_OnRTCCorrectionDetailsDelegate(corrections);
				return;
			}
		}

		public void OnOmniSTARStatus(RTCStatusOmniSTAR status)
		{
			if (m_OnOmniSTARStatusDelegate != null)
			{
				m_OnOmniSTARStatusDelegate(status);
				return;
			}
		}

		public void OnExternalStatus(RTCStatusExternal status)
		{
			if (m_OnExternalStatusDelegate != null)
			{
				m_OnExternalStatusDelegate(status);
				return;
			}
		}

		public void OnSBASStatus(RTCStatusSBAS status)
		{
			if (m_OnSBASStatusDelegate != null)
			{
				m_OnSBASStatusDelegate(status);
				return;
			}
		}

		public void OnRTKRadioStatus(RTCStatusRTKRadio status)
		{
			if (m_OnRTKRadioStatusDelegate != null)
			{
				m_OnRTKRadioStatusDelegate(status);
				return;
			}
		}

		public void OnRTKRadioErrorInfo(RTKRadioErrorInfo errorInfo)
		{
			if (m_OnRTKRadioErrorInfoDelegate != null)
			{
				m_OnRTKRadioErrorInfoDelegate(errorInfo);
				return;
			}
		}

		public void OnRTKRadioFrequency(RTKRadioFrequency frequency)
		{
			if (m_OnRTKRadioFrequencyDelegate != null)
			{
				m_OnRTKRadioFrequencyDelegate(frequency);
				return;
			}
		}

		public void OnITRFEpochStatus(RTCStatusITRFEpoch status)
		{
			if (m_OnITRFEpochStatusDelegate != null)
			{
				m_OnITRFEpochStatusDelegate(status);
				return;
			}
		}

		public void OnRTXSubscriptionStatus(RTCStatusRTXSubscription status)
		{
			if (m_OnRTXSubscriptionStatusDelegate != null)
			{
				m_OnRTXSubscriptionStatusDelegate(status);
				return;
			}
		}

		/// <summary>
		/// Handles the last of the forwarded events and follows the same test-then-call pattern as
		/// every other method.
		/// </summary>
		public void OnLoggingStatus(LoggingStatusType status)
		{
			if (m_OnLoggingStatusDelegate != null)
			{
				m_OnLoggingStatusDelegate(status);
				return;
			}
		}

		/// <summary>
		/// Internal, so only code in this assembly can create a sink. It sets the cookie to zero
		/// and every delegate field to null, which means a new sink drops all events until handlers
		/// are assigned.
		/// </summary>
		internal IGNSSReceiverEvents_SinkHelper()
			: base()
		{
			m_dwCookie = 0;
			m_OnDeviceStatusDelegate = null;
			m_OnAntennaStatusDelegate = null;
			m_OnErrorStatusDelegate = null;
			m_OnReceiverStatusDelegate = null;
			m_OnReceiverCapabilitiesDelegate = null;
			m_OnReceiverSettingsDelegate = null;
			m_OnDeviceTimeDelegate = null;
			m_OnPositionDelegate = null;
			m_OnConstellationDelegate = null;
			m_OnRealtimeSettingsDelegate = null;
			m_OnRTCCapabilitiesDelegate = null;
			m_OnRTCStatusDelegate = null;
			m_OnRTCCorrectionDetailsDelegate = null;
			m_OnOmniSTARStatusDelegate = null;
			m_OnExternalStatusDelegate = null;
			m_OnSBASStatusDelegate = null;
			m_OnRTKRadioStatusDelegate = null;
			m_OnRTKRadioErrorInfoDelegate = null;
			m_OnRTKRadioFrequencyDelegate = null;
			m_OnITRFEpochStatusDelegate = null;
			m_OnRTXSubscriptionStatusDelegate = null;
			m_OnLoggingStatusDelegate = null;
		}
	}
}
