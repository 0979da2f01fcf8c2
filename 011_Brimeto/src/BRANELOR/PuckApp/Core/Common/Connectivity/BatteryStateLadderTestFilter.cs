/*
 * Sits between a GNSS engine and a publisher and passes each receiver event and property through
 * unchanged, except hardware status. Incoming hardware statuses are only stored as a template. On
 * each week-time event, a clone of the latest one is published with its battery level stepped one
 * percent along a 100→0→100 ladder and its charging flag set by the ladder's direction. Initialise
 * must run before any event or property is used, and the ladder restarts at full on Initialise and
 * on every connection.
 */
using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.Oyster;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.ReceivedData;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.SendData;
using System;
using System.Collections.ObjectModel;

namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity
{
	public class BatteryStateLadderTestFilter
		: IGNSSEngineAdapterFilter, IDisposable
	{
		#region IGNSSEngineCore properties

		public bool IsConnected { get { return _gnssEngine.IsConnected; } }
		public IReceiverInfo ReceiverInfo { get { return _gnssEngine.ReceiverInfo; } }
		public IReceiverCapabilities ReceiverCapabilities { get { return _gnssEngine.ReceiverCapabilities; } }
		public IHardwareStatus HardwareStatus { get { return _fakeHardwareStatus; } }
		public IWeekTime WeekTime { get { return _gnssEngine.WeekTime; } }
		public ITrackingState TrackingState { get { return _gnssEngine.TrackingState; } }
		public IPositionSolution PositionSolution { get { return _gnssEngine.PositionSolution; } }
		public IRTCStatus RTCStatus { get { return _gnssEngine.RTCStatus; } }
		public IRTCStatusInternet InternetStatus { get { return _gnssEngine.InternetStatus; } }
		public IRTCStatusOmniSTAR OmniSTARStatus { get { return _gnssEngine.OmniSTARStatus; } }
		public IRTCStatusSBAS SBASStatus { get { return _gnssEngine.SBASStatus; } }
		public IRTCStatusITRFEpoch ITRFEpochStatus { get { return _gnssEngine.ITRFEpochStatus; } }
		public ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription> RTXSubscriptionStatus { get { return _gnssEngine.RTXSubscriptionStatus; } }
		#endregion

		#region public properties

		/// <summary>
		/// Filtering mode is read from the publisher, not the engine.
		/// </summary>
		public PositionFilteringType PositionFiltering { get { return _publisher.PositionFiltering; } }
		#endregion

		#region Private variables

		private IGNSSEngine _gnssEngine;
		private GNSSEngineAdapterPublisher _publisher;
		/// <summary>
		/// Template for fake statuses, replaced by each received hardware status and kept across
		/// reconnects and Uninitialise.
		/// </summary>
		private IHardwareStatus _lastHardwareStatus;
		/// <summary>
		/// Last fake built, returned by HardwareStatus in place of the receiver's; null after a
		/// reset or Uninitialise until the next week time that follows a stored template.
		/// </summary>
		private IHardwareStatus _fakeHardwareStatus;

		/// <summary>
		/// Ladder position in whole percent, 0 to 100; the -1 start values are replaced by
		/// ResetBatteryStatus during Initialise.
		/// </summary>
		private int _batteryPercentValue = -1;
		/// <summary>
		/// Step of +1 or -1 per week time; positive means the fake reports charging.
		/// </summary>
		private int _batteryModifier = -1;

		#endregion

		#region Constructors

		public BatteryStateLadderTestFilter()
		{
		}
		#endregion

		#region IGNSSEngineAdapterFilter methods

		public void Initialise(IGNSSEngine gnssEngine, GNSSEngineAdapterPublisher publisher)
		{
			// Null arguments are reported as NullReferenceException rather than
			// ArgumentNullException.
			if (gnssEngine == null || publisher == null)
			{
				throw new NullReferenceException();
			}
			// A second Initialise without an Uninitialise in between is rejected.
			if (_gnssEngine != null || _publisher != null)
			{
				throw new InvalidOperationException();
			}

			_gnssEngine = gnssEngine;
			_publisher = publisher;

			ResetBatteryStatus();
		}

		public void Uninitialise()
		{
			// Clearing these allows Initialise again; until then the forwarding properties and
			// handlers dereference null.
			_gnssEngine = null;
			_publisher = null;
			_fakeHardwareStatus = null;
		}

		public void OnConnected(IReceiverInfo info, IReceiverCapabilities capabilities)
		{
			// Restart the ladder at full before listeners hear of the new connection.
			ResetBatteryStatus();
			_publisher.PublishConnected(info, capabilities);
		}

		public void OnConnectFailed(ConnectFailedReason reason)
		{
			_publisher.PublishConnectFailed(reason);
		}

		public void OnDisconnected(DisconnectedReason reason)
		{
			_publisher.PublishDisconnected(reason);
		}

		public void OnTimeoutOccurred()
		{
			_publisher.PublishTimeoutOccurred();
		}

		/// <summary>
		/// Receiver statuses are never forwarded; only the latest is kept as the source to clone.
		/// </summary>
		public void OnHardwareStatusReceived(IHardwareStatus hardwareStatus)
		{
			//we are going to ignore the original hardware status from th receiver
			_lastHardwareStatus = hardwareStatus;
		}

		//watch the week time to determine whether to send a new hardware status
		public void OnWeekTimeReceived(IWeekTime weekTime)
		{
			// The fake status is published before the week time that triggers it, and the week
			// time is forwarded in every case.
			if (_lastHardwareStatus != null)
			{
				_fakeHardwareStatus = GetNextBatteryStatus();
				//only raise event if we have some data
				if (_fakeHardwareStatus != null)
				{
					_publisher.PublishHardwareStatus(_fakeHardwareStatus);
				}
			}
			_publisher.PublishWeekTime(weekTime);
		}

		public void OnTrackingStateReceived(ITrackingState trackingState)
		{
			_publisher.PublishTrackingState(trackingState);
		}

		public void OnPositionSolutionReceived(IPositionSolution positionSolution)
		{
			_publisher.PublishPositionSolution(positionSolution);
		}

		public void OnRTCStatusReceived(IRTCStatus rtcStatus)
		{
			_publisher.PublishRTCStatus(rtcStatus);
		}

		public void OnInternetStatusReceived(IRTCStatusInternet internetStatus)
		{
			_publisher.PublishInternetStatus(internetStatus);
		}

		public void OnOmniSTARStatusReceived(IRTCStatusOmniSTAR omnistarStatus)
		{
			_publisher.PublishOmniSTARStatus(omnistarStatus);
		}

		public void OnSBASStatusReceived(IRTCStatusSBAS sbasStatus)
		{
			_publisher.PublishSBASStatus(sbasStatus);
		}

		public void OnITRFEpochStatusReceived(IRTCStatusITRFEpoch itrfEpochStatus)
		{
			_publisher.PublishITRFEpochStatus(itrfEpochStatus);
		}

		public void OnRTXSubscriptionStatusReceived(ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription> rtxSubscriptionStatus)
		{
			_publisher.PublishRTXSubscriptionStatus(rtxSubscriptionStatus);
		}
		#endregion

		public void Dispose()
		{
			// Holds no unmanaged resources, so disposing only suppresses finalization.
			GC.SuppressFinalize(this);
		}

		#region RealtimeSettings

		/// <summary>
		/// Reads and writes go straight to the engine; this filter does not alter settings.
		/// </summary>
		public IRealtimeSettings RealtimeSettings
		{
			get { return _gnssEngine.RealtimeSettings; }
			set { _gnssEngine.RealtimeSettings = value; }
		}
		#endregion

		#region Private methods

		private void ResetBatteryStatus()
		{
			_fakeHardwareStatus = null;
			_batteryPercentValue = 100;
			_batteryModifier = 1;
		}

		//steps the battery percent down to empty and back up to full, one step per call
		private IHardwareStatus GetNextBatteryStatus()
		{
			//wait for first hardware status to to be received before sending the 'fake' data
			if (_lastHardwareStatus == null)
			{
				return null;
			}

			IHardwareStatus fakeHardwareStatus = null;

			try
			{
				// Direction flips at either end before the value is used. After a reset, 100 flips
				// +1 to -1, so the first fake reports 1.0 not charging and leaves 99. At 0 it
				// flips to +1, reports 0.0 charging and moves on to 1.
				if (_batteryPercentValue >= 100 || _batteryPercentValue <= 0)
				{
					_batteryModifier *= -1;
				}

				// The clone supplies every field other than power and charging from the latest
				// received status.
				fakeHardwareStatus = (IHardwareStatus)_lastHardwareStatus.Clone();
				// Whole percent becomes a 0.0–1.0 fraction, e.g. 37 becomes 0.37.
				fakeHardwareStatus.PowerPercent = _batteryPercentValue / 100d;
				fakeHardwareStatus.IsCharging = _batteryModifier > 0;

				_batteryPercentValue += _batteryModifier;
			}
			catch (Exception ex)
			{
				//do not raise exception
				Log.Instance(this).Error(ex.Message, ex);
			}

			// If Clone throws, the error is logged and null is returned, so OnWeekTimeReceived
			// skips the publish but still forwards the week time.
			return fakeHardwareStatus;
		}
		#endregion
	}
}
