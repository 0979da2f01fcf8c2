// Stand-in for Mono.Android's Android.Bluetooth.BluetoothAdapter: the paired (bonded) devices are
// those listed in the file named by BLUETOOTH_DEVICES (one a line, "address;name;source", '#'
// starts a comment), the same file the receiver SDK stand-in reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Android.Content;
using Android.Runtime;

namespace Android.Bluetooth
{
    /// <summary>
    /// Discovery finds the listed devices: it broadcasts DISCOVERY_STARTED, a FOUND intent a device
    /// and DISCOVERY_FINISHED to the receivers registered with the application context, on a
    /// thread of its own. With no device file no device is paired.
    /// </summary>
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";

        private static readonly BluetoothAdapter defaultAdapter = new BluetoothAdapter();
        private int _discovery;

        private BluetoothAdapter()
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
        }

        public static BluetoothAdapter DefaultAdapter
        {
            get { return defaultAdapter; }
        }

        public bool IsDiscovering { get; private set; }

        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                var devices = new List<BluetoothDevice>();
                var file = Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES");
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    return devices;
                }

                foreach (var line in File.ReadAllLines(file))
                {
                    var fields = line.Split('#')[0].Split(';');
                    if (fields.Length >= 3)
                    {
                        devices.Add(new BluetoothDevice(fields[0].Trim(), fields[1].Trim()));
                    }
                }

                return devices;
            }
        }

        public bool StartDiscovery()
        {
            int discovery = Interlocked.Increment(ref _discovery);
            IsDiscovering = true;
            var context = App.Application.Context;
            new Thread(() =>
            {
                context.SendBroadcast(new Intent(ActionDiscoveryStarted));
                foreach (var device in BondedDevices)
                {
                    if (_discovery != discovery)
                    {
                        return;
                    }

                    context.SendBroadcast(new Intent(BluetoothDevice.ActionFound).PutExtra(BluetoothDevice.ExtraDevice, device));
                }

                if (_discovery == discovery)
                {
                    IsDiscovering = false;
                    context.SendBroadcast(new Intent(ActionDiscoveryFinished));
                }
            }) { IsBackground = true, Name = "BluetoothDiscovery" }.Start();
            return true;
        }

        /// <summary>
        /// Stops a running discovery, which then broadcasts DISCOVERY_FINISHED.
        /// </summary>
        public bool CancelDiscovery()
        {
            Interlocked.Increment(ref _discovery);
            if (IsDiscovering)
            {
                IsDiscovering = false;
                App.Application.Context.SendBroadcast(new Intent(ActionDiscoveryFinished));
            }

            return true;
        }
    }
}
