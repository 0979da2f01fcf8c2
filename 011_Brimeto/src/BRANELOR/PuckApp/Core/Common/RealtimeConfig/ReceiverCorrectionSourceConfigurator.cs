using System;
using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.Oyster.GNSS;
using Brimeto.BRANELOR.PuckApp.Core.Common;
using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity;
using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.Events;

namespace Brimeto.BRANELOR.PuckApp.Core.Common.RealtimeConfig
{
    /// <summary>
    ///     Responsible for syncing the Configuration Manager and the Receiver during run time.
    /// </summary>
    public class ReceiverCorrectionSourceConfigurator : IDisposable
    {
        /// <summary>
        /// Keeps the GNSS engine's realtime settings and the high accuracy permission in step with
        /// the configuration manager during the receiver's lifetime.
        /// </summary>
        private readonly ReceiverWorkflow _receiverWorkflow;
        private readonly IGNSSConfigurationManager _correctionSourceConfiguration;

        public ReceiverCorrectionSourceConfigurator(ReceiverWorkflow receiverWorkflow,
            IGNSSConfigurationManager realtimeConfiguration)
        {
            _receiverWorkflow = receiverWorkflow;
            _correctionSourceConfiguration = realtimeConfiguration;

            _receiverWorkflow.ReceiverDisconnect += OnReceiverDisconnect;
            _receiverWorkflow.GnssEngine.HardwareStatusReceived += OnHardwareStatusReceived;

            _correctionSourceConfiguration.AppliedConfigurationChanged += OnAppliedConfigurationChanged;

            // Applies the current configuration right away so the engine does not wait for the
            // first change event.
            OnAppliedConfigurationChanged();
        }

        private void OnAppliedConfigurationChanged()
        {
            Log.Instance(this).Debug("Correction Source configuration has changed so applying to GNSS Engine");
            // Pushes the whole realtime settings object on every change, not just the fields that
            // changed.
            _receiverWorkflow.GnssEngine.RealtimeSettings = _correctionSourceConfiguration.RealtimeSettings;
        }

        /// <summary>
        ///     Called when [receiver disconnect].
        /// </summary>
        /// <remarks>
        ///     This method resets the high accuracy allowed when the receiver disconnect happens (against the realtime
        ///     configuration manager). This class listens for HardwareStatus so
        ///     realtimeconfigmanager is set to the correct value when connection happens.
        /// </remarks>
        /// <param name="workflow">The workflow.</param>
        /// <param name="args">The <see cref="BasicWorkflowEventArgs"/> instance containing the event data.</param>
        private void OnReceiverDisconnect(ReceiverWorkflow workflow, BasicWorkflowEventArgs args)
        {
            // Turned off on disconnect so a later receiver is not granted high accuracy until its
            // own hardware status confirms it.
            _correctionSourceConfiguration.HighAccuracySourcesAreAllowed = false;
        }

        private void OnHardwareStatusReceived(IHardwareStatus hardwareStatus)
        {
            Log.Instance(this).TraceFormat("HardwareStatusReceived, high accuracy enabled: {0}", hardwareStatus.HighAccuracyEnabled);
            // The hardware status decides the permission; any status reporting it disabled
            // withdraws high accuracy sources.
            _correctionSourceConfiguration.HighAccuracySourcesAreAllowed = hardwareStatus.HighAccuracyEnabled;
        }

        /// <summary>
        /// Unsubscribes from all three events so the workflow, engine and manager no longer call
        /// into this instance.
        /// </summary>
        public void Dispose()
        {
            _receiverWorkflow.ReceiverDisconnect -= OnReceiverDisconnect;
            _receiverWorkflow.GnssEngine.HardwareStatusReceived -= OnHardwareStatusReceived;

            _correctionSourceConfiguration.AppliedConfigurationChanged -= OnAppliedConfigurationChanged;
        }
    }
}
