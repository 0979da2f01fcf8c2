/*
 * Declares the disposable filter that an IGNSSEngineAdapter holds through Filter and installs
 * through InstallFilter. The On methods each take one kind of engine input: a connection result, a
 * connect failure, a disconnection, or a piece of receiver, time, tracking, position or correction
 * status. Read-only properties of the same types expose those values, along with a
 * PositionFiltering mode. Initialise gives the filter an IGNSSEngine and a
 * GNSSEngineAdapterPublisher, and Uninitialise is its counterpart.
 */
using System;
using System.Collections.ObjectModel;
using Brimeto.BRANELOR.GalneNix.Oyster;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.ReceivedData;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS.RTC.SendData;
using Brimeto.BRANELOR.GalneNix.Oyster.Utility;

namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity
{
	public interface IGNSSEngineAdapterFilter : IDisposable
	{
		bool IsConnected { get; }
		IReceiverInfo ReceiverInfo { get; }
		IReceiverCapabilities ReceiverCapabilities { get; }
		IHardwareStatus HardwareStatus { get; }
		IWeekTime WeekTime { get; }
		ITrackingState TrackingState { get; }
		IPositionSolution PositionSolution { get; }
		IRTCStatus RTCStatus { get; }
		IRTCStatusInternet InternetStatus { get; }
		IRTCStatusOmniSTAR OmniSTARStatus { get; }
		IRTCStatusSBAS SBASStatus { get; }
		IRTCStatusITRFEpoch ITRFEpochStatus { get; }
		/// <summary>
		/// The keys are RTXType values, so the dictionary holds at most one subscription status for
		/// each RTX type.
		/// </summary>
		ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription> RTXSubscriptionStatus { get; }
		PositionFilteringType PositionFiltering { get; }
		/// <summary>
		/// RealtimeSettings is the only property here with a setter, so callers can replace it on a
		/// live filter.
		/// </summary>
		IRealtimeSettings RealtimeSettings { get; set; }

		void Initialise(IGNSSEngine gnssEngine, GNSSEngineAdapterPublisher publisher);
		void Uninitialise();
		void OnConnected(IReceiverInfo info, IReceiverCapabilities capabilities);
		/// <summary>
		/// A failed connection and a later disconnection arrive through separate callbacks, each
		/// with its own reason type.
		/// </summary>
		void OnConnectFailed(ConnectFailedReason reason);
		void OnDisconnected(DisconnectedReason reason);
		void OnHardwareStatusReceived(IHardwareStatus hardwareStatus);
		void OnWeekTimeReceived(IWeekTime weekTime);
		void OnTrackingStateReceived(ITrackingState trackingState);
		void OnPositionSolutionReceived(IPositionSolution positionSolution);
		void OnRTCStatusReceived(IRTCStatus rtcStatus);
		void OnInternetStatusReceived(IRTCStatusInternet internetStatus);
		void OnOmniSTARStatusReceived(IRTCStatusOmniSTAR omnistarStatus);
		void OnSBASStatusReceived(IRTCStatusSBAS sbasStatus);
		void OnITRFEpochStatusReceived(IRTCStatusITRFEpoch itrfEpochStatus);
		void OnRTXSubscriptionStatusReceived(ReadOnlyDictionary<RTXType, IRTCStatusRTXSubscription> rtxSubscriptionStatus);
	}
}
