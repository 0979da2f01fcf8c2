/*
 * Android broadcast receiver that runs Bluetooth discovery on the default adapter and reports what
 * it finds to an IBluetoothDeviceDiscovery listener. StartDiscovery and CancelDiscovery act on the
 * adapter. OnReceive then turns each found-device broadcast into a DeviceInfo passed to AddDevice,
 * and turns discovery started and finished broadcasts into the listener's IsDiscovering flag.
 */
using System;
using System.Collections.Generic;
using Android.Bluetooth;
using Android.Content;

namespace Brimeto.OBVANEX.FieldApp.Common
{
  public class BluetoothReceiver : BroadcastReceiver
  {
    #region Private Fields

    private IBluetoothDeviceDiscovery _deviceDiscovery;
    private BluetoothAdapter _bluetoothAdapter;
    private readonly List<BluetoothDevice> _deviceList = new List<BluetoothDevice>();
    private ApplicationController _applicationController = ApplicationController.Instance;
    #endregion

    public BluetoothReceiver(IBluetoothDeviceDiscovery blueToothGenericInterface)
    
    {
      _deviceDiscovery = blueToothGenericInterface;
      _bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
    }

    public void StartDiscovery()
    {
      _bluetoothAdapter.StartDiscovery();
    }

    /// <summary>
    /// Cancelling only while a scan is running makes this a no-op when the adapter is idle.
    /// </summary>
    public void CancelDiscovery()
    {
      if (_bluetoothAdapter.IsDiscovering)
      {
        _bluetoothAdapter.CancelDiscovery();
      }
    }

    #region Overrides of BroadcastReceiver
    public override void OnReceive(Context context, Intent intent)
    {
      string action = intent.Action;

      if (BluetoothDevice.ActionFound == action)
      {
        BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);

        // A device with no advertised name is listed under its address, which also serves as its
        // identifier; the model type is left empty.
        _deviceDiscovery.AddDevice(new DeviceInfo(device.Name ?? device.Address, device.Address, "", DateTime.Now));
      }
      else if (BluetoothAdapter.ActionDiscoveryFinished == action)
      {
        _deviceDiscovery.IsDiscovering = false;
      }
      else if (BluetoothAdapter.ActionDiscoveryStarted == action)
      { _deviceDiscovery.IsDiscovering = true; 
      }

    }
    #endregion
  }
}
