// Stand-in for Mono.Android's Android.Bluetooth.BluetoothDevice: a remote device, its address and name.
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Bluetooth
{
    /// <summary>
    /// Addresses are not checked here; Android throws for a malformed address.
    /// </summary>
    public sealed class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        internal BluetoothDevice(string address, string name)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            Address = address;
            Name = name;
        }

        public string Address { get; private set; }

        public string Name { get; private set; }
    }
}
