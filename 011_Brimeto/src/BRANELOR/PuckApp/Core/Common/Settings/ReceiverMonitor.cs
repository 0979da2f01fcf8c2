/*
 * Remembers the receiver the workflow last initialized and can reconnect to it later. The
 * constructor subscribes to ReceiverInitialized, which writes the device identifier and model into
 * SettingsManager. ConnectToLastConnected later reads that identifier back, builds a device
 * through the catalog and asks the workflow to establish control. Dispose removes the
 * subscription.
 */
using System;
using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;
using Brimeto.BRANELOR.PuckApp.Core.Common;
using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity;
using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.Events;

namespace Brimeto.BRANELOR.PuckApp.Core.Common.Settings
{
    /// <summary>
    /// Monitors receiver connected and disconnects and acts accordingly, like save the puck and receiver state
    /// </summary>
    public class ReceiverMonitor : IDisposable
    {
        private readonly SettingsManager _settings;
        private readonly ReceiverWorkflow _receiverWorkflow;
        private readonly IDeviceCatalog _catalog;

        public ReceiverMonitor(SettingsManager settings, ReceiverWorkflow receiverWorkflow, IDeviceCatalog catalog)
        {
            _settings = settings;
            _receiverWorkflow = receiverWorkflow;
            _catalog = catalog;
            _receiverWorkflow.ReceiverInitialized += OnReceiverInitialized;
        }

        /// <summary>
        /// Connects to last receiver connected.
        /// </summary>
        public void ConnectToLastConnected()
        {
            // Reconnection happens only when the StayConnected setting is on and a previous
            // identifier was stored; otherwise the call does nothing.
            if (_settings.StayConnected)
            {
                var deviceId = _settings.LastConnectedPuck;
                if (!string.IsNullOrEmpty(deviceId))
                {
                    try
                    {
                        var device = _catalog.Create(deviceId);
                        // A null device from the catalog is skipped without logging.
                        if (device != null)
                        {
                            _receiverWorkflow.EstablishControl(device);
                        }
                    }
                    catch (AdapterNotAvailableException ex)
                    {
                        // A missing Bluetooth adapter is logged and swallowed, so the call returns
                        // without connecting; other exceptions propagate.
                        Log.Instance(this).Error("Bluetooth Adapter unavailable. {0}", ex);
                    }
                }
            }
        }

        private void OnReceiverInitialized(ReceiverWorkflow workflow, BasicWorkflowEventArgs args)
        {
            _settings.LastConnectedPuck = args.Selected.Identifier;
            _settings.LastConnectedPuckModel = args.Selected.Model;
        }

        public void Dispose()
        {
            _receiverWorkflow.ReceiverInitialized -= OnReceiverInitialized;
        }
    }
}
