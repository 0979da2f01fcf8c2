using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;
using Brimeto.MGISSDK.Positions;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.Ssi.DriverManagement.Android;
using GalaSoft.MvvmLight.Ioc;

namespace FieldApp
{
    /// <summary>
    /// The receivers' part of the boot: the position sources, the SSI driver manager (whose
    /// licence check refuses the app), the host's position source selector with the stored
    /// receiver chosen (the internal one when none is stored, or without a Bluetooth adapter),
    /// and the receiver list joined to Bluetooth discovery.
    /// </summary>
    public static class Receivers
    {
        public static void Start(SimpleIoc ioc)
        {
            BranelorPositionSource.Initialize();
            var driverManager = new DriverManager(SsiPositionSource.IsvDetails);
            SsiPositionSource.Initialize(driverManager);
            driverManager.Start();

            var selector = new PositionSourceSelector();
            ioc.Register<IPositionSourceSelector>(() => selector);
            // The receiver chosen last, as the settings keep it (an SSI receiver is never kept: its
            // licence is refused before the choice is stored).
            DeviceInfo device = SettingsManager.Instance.PositionSourceDeviceInfo;
            if (SettingsManager.Instance.PositionSourceType == PositionSourceType.BRANELOR && device != null)
            {
                try
                {
                    selector.SelectBranelorPositionSource(device);
                }
                catch (AdapterNotAvailableException ex)
                {
                    // As ReceiverMonitor: without an adapter the start goes on with the internal
                    // receiver for this run, and the remembered receiver stays in the settings.
                    Log.Instance.Error("Bluetooth Adapter unavailable.", ex);
                    selector.UseInternalPositionSource();
                }
            }
            else
                selector.SelectInternalPositionSource();
        }

        /// <summary>
        /// After ViewModelLocator.Initialize: the receiver list is made with its Bluetooth receiver.
        /// </summary>
        public static void JoinBluetooth(SimpleIoc ioc)
        {
            ioc.Unregister<ReceiverListViewModel>();
            ioc.Register(() => JoinBluetooth(new ReceiverListViewModel(), Services.Get<IMainThreadInvoker>()));
        }

        /// <summary>
        /// As the receivers view does: the list's Bluetooth receiver gets the adapter's discovery
        /// broadcasts, on the main thread.
        /// </summary>
        private static ReceiverListViewModel JoinBluetooth(ReceiverListViewModel receivers, IMainThreadInvoker mainThread)
        {
            receivers.BluetoothReceiver = new BluetoothReceiver(receivers);
            var filter = new IntentFilter(BluetoothDevice.ActionFound);
            filter.AddAction(BluetoothAdapter.ActionDiscoveryStarted);
            filter.AddAction(BluetoothAdapter.ActionDiscoveryFinished);
            Application.Context.RegisterReceiver(new MainThreadReceiver(receivers.BluetoothReceiver, mainThread), filter);
            return receivers;
        }

        /// <summary>
        /// Hands each broadcast to the receiver on the main thread, as Android delivers them.
        /// </summary>
        private class MainThreadReceiver : BroadcastReceiver
        {
            private readonly BroadcastReceiver _receiver;
            private readonly IMainThreadInvoker _mainThread;

            public MainThreadReceiver(BroadcastReceiver receiver, IMainThreadInvoker mainThread)
            {
                _receiver = receiver;
                _mainThread = mainThread;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                _mainThread.BeginInvokeOnMainThread(() => _receiver.OnReceive(context, intent));
            }
        }
    }

    /// <summary>
    /// The host's choice of position source, kept in the settings: the internal receiver, a puck
    /// of the Bluetooth catalog through PuckApp's workflow, or an SSI receiver through a driver
    /// the SSI driver manager offers. The source it leaves is disconnected.
    /// </summary>
    public class PositionSourceSelector : IPositionSourceSelector
    {
        private readonly InternalPositionSource _internal = new InternalPositionSource();

        public bool IsUsingInternal
        {
            get { return ApplicationController.Instance.PositionSource == _internal; }
        }

        public void SelectInternalPositionSource()
        {
            Select(_internal, PositionSourceType.Internal, SettingsManager.InternalReceiverName, null);
        }

        /// <summary>
        /// The internal receiver for this run alone: the receiver the settings keep is not replaced.
        /// </summary>
        public void UseInternalPositionSource()
        {
            ApplicationController.Instance.PositionSource = _internal;
            _internal.Connect();
        }

        public void SelectBranelorPositionSource(DeviceInfo deviceInfo)
        {
            var source = new BranelorPositionSource { Device = Services.Get<IDeviceCatalog>().Create(deviceInfo.Identifier) };
            Select(source, PositionSourceType.BRANELOR, deviceInfo.Name, deviceInfo);
        }

        public void SelectSsiPositionSource(DeviceInfo deviceInfo)
        {
            SelectSsi(deviceInfo.Name, deviceInfo);
        }

        public void SelectSsiPositionSourceBlueBottle()
        {
            SelectSsi(SettingsManager.BlueBottleName, null);
        }

        /// <summary>
        /// Takes the first driver offered; with none (the licence refused), SelectDriver throws.
        /// </summary>
        private void SelectSsi(string name, DeviceInfo deviceInfo)
        {
            SsiPositionSource.Instance.SelectDriver(SsiPositionSource.Instance.GetDriverNames().FirstOrDefault());
            Select(SsiPositionSource.Instance, PositionSourceType.SSI, name, deviceInfo);
        }

        private void Select(IPositionSource source, PositionSourceType type, string name, DeviceInfo deviceInfo)
        {
            IPositionSource previous = ApplicationController.Instance.PositionSource;
            if (previous != null && previous != source)
                Leave(previous);

            SettingsManager settings = SettingsManager.Instance;
            settings.PositionSourceType = type;
            settings.PositionSourceName = name;
            settings.PositionSourceDeviceInfo = deviceInfo;
            ApplicationController.Instance.PositionSource = source;
            source.Connect();
        }

        /// <summary>
        /// Disconnects the source. A puck's source is made anew for each choice and disposed: at
        /// once when it isn't connected, else on the main thread once its connection has ended,
        /// after the events it has queued there.
        /// </summary>
        private static void Leave(IPositionSource previous)
        {
            var puck = previous as BranelorPositionSource;
            bool connected = puck != null && (puck.ConnectionState == ConnectionState.Connected || puck.ConnectionState == ConnectionState.Connecting);
            if (connected)
            {
                var mainThread = Services.Get<IMainThreadInvoker>();
                ConnectionStateChangedEventHandler ended = null;
                ended = state =>
                {
                    if (state != ConnectionState.Disconnected && state != ConnectionState.Failed)
                        return;
                    puck.ConnectionStateChanged -= ended;
                    mainThread.BeginInvokeOnMainThread(puck.Dispose);
                };
                puck.ConnectionStateChanged += ended;
            }

            previous.Disconnect();
            if (puck != null && !connected)
                puck.Dispose();
        }
    }

    /// <summary>
    /// The handheld's own receiver, which a desktop doesn't have: it connects and reports no
    /// position.
    /// </summary>
    public class InternalPositionSource : PositionSourceBase
    {
        public override void Connect()
        {
            OnConnectionStateChanged(ConnectionState.Connected);
        }

        public override void Disconnect()
        {
            OnConnectionStateChanged(ConnectionState.Disconnected);
        }
    }
}
